/*
 * ScriptableObject asset that stores a list of AudioData entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioDatabase : ScriptableObject
{
    public List<AudioData> data = new List<AudioData>();


}
