/*
 * Fits this object's RectTransform anchors to the device safe area once, on Awake.
 */
using UnityEngine;

public class SafeArea : MonoBehaviour
{
    [Header("Área Segura")]
    private RectTransform safeAreaRT;

    void Awake()
    {
        safeAreaRT = GetComponent<RectTransform>();
        ApplySafeArea();
    }

    void ApplySafeArea()
    {
        Rect safeArea = Screen.safeArea;

        // The safe area is in pixels, so dividing by the screen size gives anchors from 0 to 1;
        // for example, x 132 on a screen 2532 wide gives about 0.052.
        Vector2 anchorMin = safeArea.position;
        Vector2 anchorMax = safeArea.position + safeArea.size;

        // Normalizar los valores de anclaje
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;

        // Aplicar los anclajes al RectTransform
        safeAreaRT.anchorMin = anchorMin;
        safeAreaRT.anchorMax = anchorMax;
    }
}
