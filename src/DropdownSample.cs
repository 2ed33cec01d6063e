/*
 * Writes both dropdowns' selected indices to a label when a button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DropdownSample : MonoBehaviour
{
	[SerializeField] TextMeshProUGUI text = null;
	[SerializeField] TMP_Dropdown dropdownWithoutPlaceholder = null;
	[SerializeField] TMP_Dropdown dropdownWithPlaceholder = null;

	public void OnButtonClick()
	{
		// Only the placeholder dropdown's value is checked; -1 there gives the error text.
		text.text = dropdownWithPlaceholder.value > -1 ? "Selected values:\n" + dropdownWithoutPlaceholder.value + " - " + dropdownWithPlaceholder.value :
			"Error: Please make a selection";
	}
}
