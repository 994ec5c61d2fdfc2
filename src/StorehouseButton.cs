using UnityEngine;
using UnityEngine.UI;

public class StorehouseButton : Button {

    /// <summary>
    /// Shows the count as, for example, "5/10".
    /// </summary>
    public void setItemNum(int currentNum, int maxNum)
    {
        Text itemNumTxt = transform.GetComponentInChildren<Text>();
        itemNumTxt.text = currentNum + "/" + maxNum;

        // At or over capacity a warning animation loops until the next count replaces it; below
        // capacity the button shows its own colour again.
        iTween.Stop(gameObject);
        transform.GetComponent<Image>().color = Color.white;
        if (currentNum >= maxNum)
        {
            startMaxNumWarningAnime();
        }

        // Disabled while empty, enabled again once there are items.
        interactable = currentNum > 0;
    }

    private Image _btnImage;

    private void startMaxNumWarningAnime()
    {
        _btnImage = transform.GetComponent<Image>();
        
        Color toColor = new Color(1f, 1f, 1f);
        Color fromColor = new Color(0.5f, 0.5f, 0.5f);
       
        // Fades from white to half grey over one second, then restarts from white on completion.
        iTween.ValueTo(gameObject, iTween.Hash("from", toColor, "to", fromColor, "time", 1.0f, "onupdatetarget", gameObject, "onupdate", "onUpdateWarningAnime", "oncompletetarget", gameObject, "oncomplete", "onCompleteWarningAnime"));
    }

    void onUpdateWarningAnime(Color color)
    {
        _btnImage.color  = color;
    }

    void onCompleteWarningAnime()
    {
        startMaxNumWarningAnime();
    }
	
	
}
