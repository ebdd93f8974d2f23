// Stand-in for Unity's ThreadPriority (UnityEngine): background loading priority.
namespace UnityEngine;

public enum ThreadPriority { Low = 0, BelowNormal = 1 }
