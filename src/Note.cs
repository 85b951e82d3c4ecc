/*
 * Note record whose key name, start time and duration are set together through SetData.
 */
using UnityEngine;

public class Note
{
    public string Key { get; private set; }
    public double Time { get; private set; }
    public double Duration { get; private set; }

	public void SetData(string key, double time, double duration)
	{
		this.Key = key;
		this.Time = time;
		this.Duration = duration;
	}
}
