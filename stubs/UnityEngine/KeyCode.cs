// Stand-in for Unity's KeyCode (UnityEngine): the keys the game reads (Unity's values).
namespace UnityEngine;

public enum KeyCode { Escape = 27, Delete = 127, Insert = 277, F5 = 286 }
