// Stand-in for Unity's small enums (UnityEngine): HideFlags, SendMessageOptions, FullScreenMovieControlMode, FullScreenMovieScalingMode.
using System;

namespace UnityEngine;

[Flags] public enum HideFlags { None = 0, HideAndDontSave = 61 }
public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
public enum FullScreenMovieControlMode { CancelOnInput = 2, Hidden = 3 }
public enum FullScreenMovieScalingMode { AspectFit = 1 }
