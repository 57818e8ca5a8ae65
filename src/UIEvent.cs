/*
 * Plain data holder pairing an integer event type with a message.
 */
using UnityEngine;

public class UIEvent {
	public int EventType;
	public string EventMessage;
};
