/*
 * Shows a card's portrait and name on a UI marker and places that marker inside its parent from
 * normalized pitch coordinates.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestPlayerDisplay : MonoBehaviour
{
    private PlayerCharacter cartaActual; // Variable para almacenar la carta actual

    [Header("Referencias UI")]
    [SerializeField] private Image playerImage;
    [SerializeField] private Text playerText;

    public void MostrarCarta(PlayerCharacter character)
    {
        cartaActual = character; // Actualiza la carta actual
        ActualizarUI();
    }

    public void ActualizarPosicion(Vector3 position)
    {
        // Convertir la posición de worldToScreenPoint a coordenadas de UI
        var parentRect = transform.parent.GetComponent<RectTransform>();
        // The parent's size is its anchor span times the screen size, so anchors from 0 to 1 on a
        // 1920×1080 screen give 1920×1080.
        var parentSize = new Vector2((parentRect.anchorMax.x - parentRect.anchorMin.x) * Screen.width, (parentRect.anchorMax.y - parentRect.anchorMin.y) * Screen.height);
        // Pitch x maps to UI x and pitch z to UI y, each halved, so x = 0.5 on a 1920-wide parent
        // lands 480 units right of its origin; the current world z is kept.
        GetComponent<RectTransform>().SetLocalPositionAndRotation(new Vector3(0.5f * position.x * parentSize.x, 0.5f * position.z * parentSize.y, GetComponent<RectTransform>().position.z), Quaternion.identity);
        Debug.Log(GetComponent<RectTransform>().position);
    }

    private void ActualizarUI()
    {
        if (cartaActual == null)
            return;

        if (playerImage != null)
            playerImage.sprite = cartaActual.portrait;

        if (playerText != null)
            playerText.text = cartaActual.name;
    }
}
