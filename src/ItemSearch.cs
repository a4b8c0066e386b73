using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using StoreManeger;

/// <summary>
/// Filters this object's Dropdown options by the text typed in the InputField at child index 2.
/// </summary>
public class ItemSearch : MonoBehaviour
{
    public static ItemSearch ins;
    public InputField searchInputField;         // Reference to the search input field
    public Dropdown dropdown;                   // Reference to the Dropdown component
    private List<string> allOptions;            // To store original dropdown items

    private void Awake()
    {
        ins = this;
    }

    void Start()
    {
        searchInputField = transform.GetChild(2).GetComponent<InputField>();
        dropdown = transform.GetComponent<Dropdown>();

        // Store the original options in a local list
        allOptions = new List<string>(dropdown.options.Count);
        foreach (Dropdown.OptionData option in dropdown.options)
        {
            allOptions.Add(option.text);
        }

        // Add listener to search input field
        searchInputField.onValueChanged.AddListener(delegate { FilterDropdown(searchInputField.text); });
    }

    // Function to filter dropdown options based on search text
    void FilterDropdown(string searchText)
    {
        // Clear current dropdown options
        dropdown.ClearOptions();

        // If search text is empty, show all options
        if (string.IsNullOrEmpty(searchText))
        {
            // Empty text restores the full list in its original order and closes the open list.
            dropdown.AddOptions(allOptions);
            dropdown.Hide();
            return;
        }

        // Filter options based on the search text
        List<string> filteredOptions = allOptions.FindAll(option => option.ToLower().Contains(searchText.ToLower()));
        

        // Add filtered options to the dropdown
        dropdown.AddOptions(filteredOptions);
        dropdown.value = 0;
        dropdown.RefreshShownValue();
    }

    /// <summary>
    /// Does the same keyboard handling as Inputfield_ShowKeyboard.
    /// </summary>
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
