/*
 * Represents one day of the calendar grid. It shows a day number on a child text, switches its
 * base sprite between blank, past, today and normal, and hosts an optional event label and stamp
 * as children. init must run before the other methods because they use the components it caches.
 * clearDate removes the number and base state that setDate set, the stamp and the event label.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Calendar
{
    public class DateCell : MonoBehaviour
    {
        Transform _tf;
        Text _dateText;
        Image _baseImage;
        Image _eventLabelImage;
        /// <summary>
        /// Day number last set, 0 for blank; getCell compares against it to find a day's cell.
        /// </summary>
        int _date;

        public int date
        {
            get { return _date; }
        }

        public void init()
        {
            _tf = transform;
            _dateText = _tf.FindChild("DateText").GetComponent<Text>();
            _dateText.text = string.Empty;
            _baseImage = GetComponent<Image>();
        }

        /// <summary>
        /// Checks run in the order zero, past, today: a blank cell always gets the past base, and a
        /// past day never shows as today even if both flags are true.
        /// </summary>
        public void setDate(int pDate, bool isPast, bool isToday)
        {
            _date = pDate;

            if (_date == 0)
            {
                _dateText.text = string.Empty;
                _baseImage.sprite = UIAssetsManager.getSprite("dayBasePast");
                return;
            }

            _dateText.text = _date.ToString();

            if (isPast)
            {
                _baseImage.sprite = UIAssetsManager.getSprite("dayBasePast");
                return;
            }

            if (isToday)
            {
                _baseImage.sprite = UIAssetsManager.getSprite("dayBaseToday");
                return;
            }

            _baseImage.sprite = UIAssetsManager.getSprite("dayBaseN");
        }

        public void setColor(Color color)
        {
            _dateText.color = color;
        }

        public void setEventLabel(Sprite sprite)
        {
            if (sprite == null)
            {
                return;
            }

            // A new label is instantiated on each call and only the latest reference is kept,
            // which is what clearDate destroys.
            _eventLabelImage = (Instantiate(Resources.Load("Prefabs/UI/CalendarEventLabel")) as GameObject).GetComponent<Image>();
            Transform imgTf = _eventLabelImage.transform;
            RectTransform imgRt = imgTf.GetComponent<RectTransform>();
            imgTf.SetParent(_tf);
            imgTf.localScale = Vector3.one;
            // Bottom-centre anchor and pivot put the label's bottom edge 40 units below the cell's
            // pivot.
            imgRt.anchorMin = new Vector2(0.5f, 0);
            imgRt.anchorMax = new Vector2(0.5f, 0);
            imgRt.pivot = new Vector2(0.5f, 0);
            imgRt.localPosition = new Vector3(0, -40f, 0);
            _eventLabelImage.sprite = sprite;
        }

        /// <summary>
        /// Also resets the base image colour, which setDate never changes.
        /// </summary>
        public void clearDate()
        {
            _date = 0;
            _dateText.text = string.Empty;
            _baseImage.color = GameDefine.Color.CALENDAR_BASE_DEFAULT;
            _baseImage.sprite = UIAssetsManager.getSprite("dayBasePast");

            // スタンプ画像消し
            Stamp stamp = _tf.GetComponentInChildren<Stamp>();
            if (stamp != null)
            {
                GameObject.Destroy(stamp.gameObject);
            }

            // 季節イベントアイコン
            if (_eventLabelImage != null)
            {
                GameObject.Destroy(_eventLabelImage.gameObject);
                _eventLabelImage = null;
            }
        }
    }
}
