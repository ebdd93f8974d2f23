using UnityEngine;

// The cost panel of an area (children LabelCost and LabelCostMax).
public class CostSprite : MonoBehaviour
{
}
