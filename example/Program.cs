using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// The host's part: loads the "Game" scene, presses its start button and plays team 1's
// controlled player with the stand-in keyboard until the result screen opens.
Random.InitState(7);
SceneManager.Register("Game", GameScene.Build);
SceneManager.LoadScene("Game");
PlayerLoop.RunFrame();

EventSystem.Click(GameObject.Find("StartButton"));
Input.SetAxis("Horizontal", 1f);

GameObject panelReinicio = MatchManager.Instance.panelReinicio;
for (int frame = 0; !panelReinicio.activeSelf; frame++)
{
    if (frame % 60 == 0) Input.PressKey(KeyCode.J);
    PlayerLoop.RunFrame();
}

System.Console.WriteLine();
System.Console.WriteLine(GameObject.Find("ResultTitle").GetComponentInChildren<Text>().text);
System.Console.WriteLine(GameObject.Find("ResultPoints").GetComponentInChildren<Text>().text);
