using UnityEngine;

// Marks a territory map ("Level<n>") that can be conquered.
public class WildArea : MonoBehaviour
{
}
