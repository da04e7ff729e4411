using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Scripted conversation asset; each instruction in the list is popped in order and may pause the
/// run or react to event objects.
/// </summary>
public class ConversationData : ScriptableObject {
	[System.Serializable]
	public class EventObject {
		public bool selectable;
		// Event object's name attached in the hierachy
		public string name = string.Empty;
	}

	[System.Serializable]
	public class Instruction {
		// Indicate whether to show highlight effect around the GSC's face or not, after the next instruction displayed.
		// Used in case multiple characters talking at the same time otherwise set to false.
		public bool showHighLight;
		// The delay time before next instruction is popped.
		public float delay;
		// Indicate how far the next instruction should be popped from the current instruction position.
		public float distant;
		// This instruction's string
		public string instruction = string.Empty;
		// Indicate what emotion shown on character's face while popping up this instruction.
		public Emotion emotion = Emotion.Normal;
		// Object's position while popping up this instruction.
		public Vector3 objPos = new Vector3(0f, 0f, 0f);
		// Object's rotation while popping up this instruction.
		public Vector3 objRotation = new Vector3(0f, 0f, 0f);
		// Should end the turn and stop calling function for the rest of the instructions?
		public bool pause = true;
		public List<EventObject> eventObjects = new List<EventObject>();
	}

	/// <summary>
	/// Normal is the default emotion given to each new instruction; None is a separate value.
	/// </summary>
	public enum Emotion {
		None,
		Normal,
		Joy,
		Angry
	}

	/// <summary>
	/// Conversation key, separate from the weapon and skill ids held beside it.
	/// </summary>
	public int conversationId;

	public uint weaponID;

	public uint skillID;

	public string conversationName = string.Empty;

	public string conversationPrefabPath = string.Empty;

	/// <summary>
	/// Instructions are played in list order, so reordering entries changes the dialogue sequence.
	/// </summary>
	public List<Instruction> conversation = new List<Instruction>();
}
