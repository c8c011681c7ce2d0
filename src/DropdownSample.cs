/*
 * On button click, writes both dropdowns' selected indexes to the text, or an error message when
 * the placeholder dropdown has a negative value.
 */
using TMPro;
using UnityEngine;

public class DropdownSample : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI text;
    [SerializeField] private TMP_Dropdown dropdownWithoutPlaceholder;
    [SerializeField] private TMP_Dropdown dropdownWithPlaceholder;

    public void OnButtonClick()
    {
        text.text = dropdownWithPlaceholder.value > -1
            ? $"Selected values:\n{dropdownWithoutPlaceholder.value}" +
              $" - {dropdownWithPlaceholder.value}"
            : $"Error: Please make a selection";

    }
}
