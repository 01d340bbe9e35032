using LitJson;
using UnityEngine;
using telteNia;

public class ForceUpdateController : MonoBehaviour {

	public void Init() {
		// Example path: /api/teltenia/version/android/<Application.version>. The response needs
		// boolean mustUpdate and newVersion. mustUpdate is tested first, so a forced update takes
		// priority over the optional notice.
		SingletonTemplate<HttpRequest>.Instance.GET("/api/teltenia/version/" + GetPlatform() + "/" + Application.version, false, text => {
			var obj = JsonMapper.ToObject(text);
			if ((bool)obj["mustUpdate"]) {
				ShowForceUpdate();
			} else if ((bool)obj["newVersion"]) {
				ShowNewVersion();
			}
		}, (error, message) => {
			Debug.Log(error);
			AlertViewManager.ShowToast(message);
		});
	}

	private void ShowNewVersion() {
		AlertViewManager.ShowAlertView(SingletonTemplate<LanguageManager>.Instance.Get(92), true)
			.SetMessage(SingletonTemplate<LanguageManager>.Instance.Get(167))
			.SetCanClose(true);
	}

	/// <summary>
	/// The forced-update dialog cannot be closed.
	/// </summary>
	private void ShowForceUpdate() {
		AlertViewManager.ShowAlertView(SingletonTemplate<LanguageManager>.Instance.Get(92), true)
			.SetMessage(SingletonTemplate<LanguageManager>.Instance.Get(168))
			.SetCanClose(false);
	}

	private string GetPlatform() {
		return "android";
	}
}
