/*
 * Behavior node that shakes the main camera for Timer seconds while classic gameplay is playing.
 * Its first update records the camera pose and end time, then starts a coroutine on
 * ClassicGameplay. Each frame, the coroutine swaps the previous random offset and roll for new
 * ones within Force and RotationAngle, then restores the recorded pose at the end. The static
 * IsActive flag is shared by all instances, so a node that starts while another shake runs
 * succeeds at once without shaking.
 */
using UnityEngine;
using System.Collections;

[System.Serializable]
[CategorizeClass("Macro")]
public class CameraShake : BehaviorNode
{
    [System.ComponentModel.Browsable(false)]
    public static bool IsActive;

    public float Timer;
    public float Force;
    public float RotationAngle;

    bool m_initialized;
    float m_timeToEnd;

    Vector3 m_oldOffset;
    Vector3 m_initialPosition;

    float m_oldRotationOffset;
    Quaternion m_initialRotation;

    public CameraShake()
    {

    }

    public CameraShake(float timer, float force)
    {
        Timer = timer;
        Force = force;
    }

    public override Vector2 EditorSize { get { return new Vector2(250, 80); } }

    [System.Xml.Serialization.XmlIgnore]
    public override Color Color { get { return Color.yellow; } }
    public override string TypeName { get { return "Camera shake " + Timer; } }

    protected override NodeState UpdateInternal()
    {
        // Outside the Playing state the node keeps returning Running, so the shake waits for
        // gameplay.
        if (ClassicGameplay.Instance == null || ClassicGameplay.Instance.State != ClassicGameplay.GameState.Playing)
            return NodeState.Running;

        if (!m_initialized)
        {
            if (IsActive)
                return NodeState.Success;

            m_initialized = true;

            m_initialPosition = Camera.main.transform.position;
            m_initialRotation = Camera.main.transform.localRotation;

            m_timeToEnd = Time.time + Timer;
            IsActive = true;
        }

        ClassicGameplay.Instance.StartCoroutine(ShakeCam());
        return NodeState.Success;
    }

    IEnumerator ShakeCam()
    {
        while (Time.time < m_timeToEnd)
        {
            Transform objectToMove = Camera.main.transform;
            Vector3 newOffset = new Vector3(Random.Range(-Force, Force), Random.Range(-Force, Force), 0);
            float newRotationOffset = Random.Range(-RotationAngle, RotationAngle);

            // Removing the last offset before adding the new one keeps the camera around its
            // recorded pose instead of drifting; the z roll is handled the same way.
            objectToMove.position -= m_oldOffset;
            objectToMove.position += newOffset;

            objectToMove.Rotate(0, 0, -m_oldRotationOffset);
            objectToMove.Rotate(0, 0, newRotationOffset);

            m_oldOffset = newOffset;
            m_oldRotationOffset = newRotationOffset;

            yield return null;
        }

        Camera.main.transform.position = m_initialPosition;
        Camera.main.transform.localRotation = m_initialRotation;

        IsActive = false;
    }

    /// <summary>
    /// Clearing the flag makes the next update record a fresh pose and end time.
    /// </summary>
    public override void Reset()
    {
        m_initialized = false;

        m_oldOffset = Vector3.zero;
        m_oldRotationOffset = 0;
    }

    protected override BehaviorNode CopyInternal()
    {
        CameraShake copy = new CameraShake();

        copy.Timer = Timer;
        copy.Force = Force;
        copy.RotationAngle = RotationAngle;

        return copy;
    }
}
