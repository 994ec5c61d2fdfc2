/*
 * Builds a share message for one story from a text template and passes it, with a URL text, to the
 * native share sheet, on iPhone and Android only.
 */
using UnityEngine;

public class ExhibitShareManager : MonoBehaviour {

	public static void share(int storyId) {

		// Returns on every other platform, including the editor.
		if (Application.platform != RuntimePlatform.IPhonePlayer
			&& Application.platform != RuntimePlatform.Android) {
			return;
		}
			
		// An unknown story id ends the share silently.
		JsonDeserialization.Story story = MasterDataManager.storyMaster.Find ((JsonDeserialization.Story s) => {
			return (s.id == storyId);
		});

		if (story == null) {
			return;
		}

		JsonDeserialization.GreatManInfo gmInfo = MasterDataManager.greatManInfos.Find ((JsonDeserialization.GreatManInfo info) => {
			return (info.id == story.greatman_id);
		});

		// A missing great man leaves the name empty rather than stopping the share.
		string greatmanName = string.Empty;

		if (gmInfo != null) {
			greatmanName = gmInfo.name;
		}

		string userName = GameManager.gameManager.userName;
		string userId = GameManager.gameManager.pcPublicSearchKey;

		string text = GameTextsAssetManager.getText ("exhibit_share_text");
		// Each placeholder is replaced with its value; a placeholder absent from the template
		// changes nothing.
		text = text.Replace ("{GREATMAN_NAME}", greatmanName);
		text = text.Replace ("{STORY_NAME}", story.name);
		text = text.Replace ("{USER_NAME}", userName);
		text = text.Replace ("{USER_ID}", userId);

		Debug.Log (text);

		SocialConnector.Share (text, GameTextsAssetManager.getText ("exhibit_share_text_url"));
	}


}
