/*
 * Event handlers that, when the selected object has an InputField, activate it and open the
 * default on-screen keyboard, and that set TouchScreenKeyboard.hideInput on deselect.
 */
using UnityEngine;
using UnityEngine.EventSystems;  
using UnityEngine.UI;

public class Inputfield_ShowKeyboard : MonoBehaviour
{
  
    public void OnSelect(BaseEventData eventData)  
    {  
        InputField input = eventData.selectedObject.GetComponent<InputField>();
        if(input != null)  
        {  
            input.ActivateInputField();  
            TouchScreenKeyboard.Open("" , TouchScreenKeyboardType.Default);
        }  
    }  
    public void OnDeselect(BaseEventData eventData)  
    {     
        TouchScreenKeyboard.hideInput = true;  
    }  
}
