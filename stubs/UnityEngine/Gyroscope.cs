// Stand-in for Unity's Gyroscope (UnityEngine): the device gyro switch (no sensor here).
namespace UnityEngine;

public class Gyroscope
{
	public bool enabled { get; set; }
}
