/*
 * Loads a scene chosen by GameManager's lastScene: Map goes to home, and Section and Shop go to
 * lobby. Any other value loads nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using telteNia;
public class BtnBack : MonoBehaviour {

	GameManager.LastScene lastScene;

	public void EventHandler () {
		lastScene = SingletonTemplate<GameManager>.Instance.lastScene;
		switch (lastScene) {
		case GameManager.LastScene.Map:
			GameSceneManager.LoadScene ("home");
			break;
		case GameManager.LastScene.Section:
			GameSceneManager.LoadScene ("lobby");
			break;
		case GameManager.LastScene.Shop:
			GameSceneManager.LoadScene ("lobby");
			break;
		}
	}
}
