/*
 * An equip toggle for an item on a collection board. A click asks the board to toggle equipping,
 * then plays an on or off sound based on the board's new state. SetEquipState tweens the thumb
 * between OffPosition and OnPosition, and the coloured sprite's width between 0 and 272, over
 * 0.125 seconds. Awake tints that sprite with the player colour and snaps to the off state without
 * tweening.
 */
using UnityEngine;

public class CollectionFamePin : MonoBehaviour
{
    public GameObject EquipThumb;
    public GameObject EquipBG;

    public Vector3 OffPosition;
    public Vector3 OnPosition;

    public CollectionBoard ItemParent;

    public UISprite ColoredSprite;

    private float m_duration = 0.125f;
    private int m_initWidth = 272;

    private void Awake()
    {   
        ColoredSprite.color = GameTools.PlayerColor;
        ForceOff();
    }

    public void OnClick()
    {
        // The board is toggled first so the sound reflects the resulting state.
        ItemParent.ClicEquipButton();
        if(ItemParent.GetEquipState())
        {
            AudioController.Play("Gui_Collection_Switch_On");
        }
        else
        {
            AudioController.Play("Gui_Collection_Switch_Off");
        }
    }

    public bool SetEquipState()
    {
        bool val = ItemParent.GetEquipState();
        if (val)
        {
            SetOn();
            return true;
        }
        else
        {
            SetOff();
            return false;
        }
    }

    public void SetOn()
    {
        TweenPosition.Begin(EquipThumb, m_duration, OnPosition);
        TweenWidth.Begin(ColoredSprite.GetComponent<UIWidget>(), m_duration, m_initWidth);

    }

    public void SetOff()
    {
        TweenPosition.Begin(EquipThumb, m_duration, OffPosition);
        TweenWidth.Begin(ColoredSprite.GetComponent<UIWidget>(), m_duration, 0);
    }

    public void ForceOff()
    {
        EquipThumb.transform.localPosition = OffPosition;
        ColoredSprite.GetComponent<UIWidget>().width = 0;
    }
}
