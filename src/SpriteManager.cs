using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the sprite batches of the battle (soldiers, shots, marks...), found by name.
/// The batches set on it in the scene bring their atlas: its elements, laid side by side in the texture; the others start empty.
/// </summary>
public class SpriteManager : MonoBehaviour
{
    public static SpriteManager Instance;

    public List<SpriteBatchInfos> Batches = new List<SpriteBatchInfos>();

    private readonly Dictionary<string, SpriteBatchInfos> m_created = new Dictionary<string, SpriteBatchInfos>();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public SpriteBatchInfos CreateSpriteBatch(string name, int layer = 0)
    {
        SpriteBatchInfos infos = Batches.Find(batch => batch.Name == name);
        if (infos == null)
        {
            infos = new SpriteBatchInfos();
            infos.Name = name;
            Batches.Add(infos);
        }

        if (infos.Elements.Count == 0 && infos.Atlas != null)
        {
            int count = infos.Atlas.elementNames.Count;
            for (int i = 0; i < count; i++)
                infos.Elements.Add(new SpriteElement(infos.Atlas.elementNames[i], new Rect((float)i / count, 0f, 1f / count, 1f)));
        }

        infos.SpriteBatch = new SpriteBatch();
        infos.SpriteBatch.Layer = layer;
        m_created[name] = infos;
        return infos;
    }

    public SpriteBatchInfos GetSpriteBatchInfos(string name)
    {
        SpriteBatchInfos infos;
        m_created.TryGetValue(name, out infos);
        return infos;
    }
}
