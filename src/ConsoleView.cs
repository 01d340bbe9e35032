/*
 * Shows and flips the user manager's OpenDebug flag: Start mirrors it onto the tick object, and
 * Toggle1 inverts it and then updates the tick to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConsoleView : MonoBehaviour {
	public InputField m_text;
	public GameObject tick;
	public void Button1() {
	}
	public void Button2() {
	}
	public void Button3() {
	}
	void Start() {
		tick.SetActive(SingletonTemplate<UserManager>.Instance.OpenDebug);
	}
	public void Toggle1() {
		SingletonTemplate<UserManager>.Instance.OpenDebug = !SingletonTemplate<UserManager>.Instance.OpenDebug;
		tick.SetActive(SingletonTemplate<UserManager>.Instance.OpenDebug);
	}
}
