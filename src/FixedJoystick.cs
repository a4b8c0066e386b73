/*
 * A Joystick subclass that adds no members and keeps all base behavior.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;
using NexusCharacterSystem;

public class FixedJoystick : Joystick
{
}
