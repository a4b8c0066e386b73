/*
 * Each frame copies the float value of every configured input action into the Animator float
 * parameter paired with it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

namespace NexusCharacterSystem
{
    [System.Serializable]
    public class AnimationInput
    {
        public string animationPropertyName; // Name of the animation parameter
        public InputActionProperty action;   // Input action reference
    }

    public class AnimateOnInput : MonoBehaviour
    {
        public List<AnimationInput> animationInputs;
        public Animator animator;

        private void Update()
        {
            foreach (AnimationInput input in animationInputs)
            {
                // ReadValue<float> expects an action whose control yields a float, such as a
                // trigger or grip axis.
                float inputValue = input.action.action.ReadValue<float>();
                animator.SetFloat(input.animationPropertyName, inputValue);
            }
        }
    }
}
