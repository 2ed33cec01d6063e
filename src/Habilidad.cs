/*
 * Turns on an ability for a fixed time when its button is clicked. It shows a panel found by name
 * and plays the PlayableDirector on the object named CinemachineCamera. After tiempoActivo seconds
 * it stops the timeline, hides the panel and clears habilidadactivo.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using System.Collections;

public class Habilidad : MonoBehaviour, IPointerClickHandler
{
    public bool habilidadactivo;
    public float tiempoActivo = 3f; // duración en segundos

    public GameObject panelhabilidad;
    public PlayableDirector animacerca;

    public Button btn;

    void Start()
    {
        btn = GetComponent<Button>();

        animacerca = GameObject.Find("CinemachineCamera").GetComponent<PlayableDirector>();

        // Resources.FindObjectsOfTypeAll also returns inactive objects, which GameObject.Find
        // would miss, and the last match named PanelHabilidad is the one kept.
        GameObject[] allObjects = Resources.FindObjectsOfTypeAll<GameObject>();

        foreach (GameObject obj in allObjects)
        {
            if (obj.name == "PanelHabilidad")
            {
                panelhabilidad = obj;
            }
        }
    }

    void Update() {}

    public void OnPointerClick(PointerEventData eventData)
    {
        if(btn.interactable == true)
        {
            StartCoroutine(ActivarHabilidadPorTiempo());
        }
    }

    IEnumerator ActivarHabilidadPorTiempo()
    {
        habilidadactivo = true;

        print("Habilidad activada");

        panelhabilidad.SetActive(true);
        animacerca.Play();

        yield return new WaitForSeconds(tiempoActivo);

        animacerca.Stop();
        panelhabilidad.SetActive(false);

        habilidadactivo = false;

        print("Habilidad desactivada");
    }
}
