/*
 * Exposes a label and a flag sprite as public fields that Unity serializes; the class has no
 * behaviour of its own.
 */
using UnityEngine;

public class ScoreFlagMacro : MonoBehaviour{
    public UILabel Label;
    public UISprite Flag;
}
