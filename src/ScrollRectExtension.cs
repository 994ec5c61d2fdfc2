/*
 * A scroll rect that takes over the press of a StoryIcon handed to it through setPressedIcon. A
 * single drag step of more than 5 pixels on either axis cancels the press. Ending the drag with
 * the pointer still where it started fires the icon's tap action. Holding for over a second while
 * the drag flag is set fires its long-tap action. Each of these outcomes ends the icon's press and
 * drops the reference.
 */
using UnityEngine;

using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ScrollRectExtension : ScrollRect
{

    private StoryIcon _pressedIcon;

    private float _deltaTime;

    public bool isDrag { get { return _isDrag; } }
    private bool _isDrag;

    private Vector2 _startPosition;

    public override void OnBeginDrag(PointerEventData eventData)
    {

        base.OnBeginDrag(eventData);
        _isDrag = true;
        _deltaTime = 0;

        _startPosition = eventData.position;


    }

    public override void OnDrag(PointerEventData eventData)
    {
        base.OnDrag(eventData);

        // The delta is the movement since the previous drag event, so a slow drag made of many
        // small steps does not cancel the press here.
        if ((Mathf.Abs(eventData.delta.x) > 5f || Mathf.Abs(eventData.delta.y) > 5f))
        {
            if (_pressedIcon != null)
            {
                _pressedIcon.endPress();
                _pressedIcon = null;
            }
            return;
        }

    }

    /**ドラッグ完全終了***/
    public override void OnEndDrag(PointerEventData eventData)
    {
        base.OnEndDrag(eventData);

        Debug.Log("ドラッグ終了");
        _isDrag = false;

        Vector2 endPosi = eventData.position;
        float distanceX = Mathf.Abs(endPosi.x - _startPosition.x);
        float distanceY = Mathf.Abs(endPosi.y - _startPosition.y);
        Debug.Log(distanceX);
        Debug.Log(distanceY);

        if (_pressedIcon != null)
        {
            // The tap action fires only when the pointer ended within half a pixel of where the drag
            // started; a drag that scrolled the list is no tap.
            if (distanceX <= 0.5f && distanceY <= 0.5f)
            {

                _pressedIcon.executeTapAction();
            }

            _pressedIcon.endPress();
            _pressedIcon = null;
        }


    }

    void Update()
    {
        //押されていない
        if (!_isDrag)
        {
            return;

        }

        if (_pressedIcon != null)
        {
            // Time only builds up while a drag is active with an icon held, and OnBeginDrag resets
            // it.
            _deltaTime += Time.deltaTime;
            if (_deltaTime > 1)
            {

                Debug.Log("長押しアクション実行");

                _pressedIcon.executeLongTapAction();

                _pressedIcon.endPress();
                _pressedIcon = null;
                _deltaTime = 0;
                // Clearing the drag flag stops Update from timing again until the next drag
                // begins.
                _isDrag = false;

            }
        }
    }

    public void setPressedIcon(StoryIcon icon)
    {

        _pressedIcon = icon;
    }
}
