/*
 * Drives a month calendar grid made of child DateCell components and routes touch input from a
 * TouchEventManager on the same object. init must run first. It caches and initialises the cells
 * and installs gesture handlers that check the touch and per-direction switches before forwarding
 * to the callbacks set through the properties. updateContents clears every cell, then walks the
 * week rows from getMonth while a running index picks the next cell, applying day number,
 * past/today state, weekend colours, story stamps and seasonal event labels. playGetStampEffect
 * animates one new stamp into the cell found by getCell and reports back through
 * completeStampEffect once the tween ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using JsonDeserialization;

namespace Calendar
{
	// カレンダーマネージャー
	public class CalenderManager : MonoBehaviour
	{
		/// <summary>
		/// Cells in child-hierarchy order; updateContents gives index N the Nth entry of the
		/// getMonth sequence, so hierarchy order decides where each day appears.
		/// </summary>
		List<DateCell> _dateCells;
		/// <summary>
		/// Seasonal events matched by date string in updateContents; while this is unassigned
		/// (null) the event lookup is skipped.
		/// </summary>
		List<CalendarEvent> _events;
		TouchEventManager _touchEventManagr;

        // スタンプのスタート位置
        [SerializeField]
        GameObject _stampStartPositionGideObj;

        // スワイプを無効にするかどうか
        bool _isTouchEnabled = true;
        /// <summary>
        /// Per-direction switches are checked only after _isTouchEnabled, so disabling touch
        /// overrides both.
        /// </summary>
        bool _isSwipeLeftEnabled = true;
        bool _isSwipeRightEnabled = true;
        UnityAction _onSwipeLeft;
        UnityAction _onSwipeRight;
        UnityAction<GameObject> _onTap;

        // スタンプのエフェクトを再生後の処理
        UnityAction _onCompleteStampEffect;

        public List<CalendarEvent> events
        {
            set { _events = value; }
        }
        /// <summary>
        /// Master switch read by all three gesture handlers installed in init; false drops swipes
        /// and taps before any callback check.
        /// </summary>
        public bool isTouchEnabled
        {
            set { _isTouchEnabled = value; }
            get { return _isTouchEnabled; }
        }
        public UnityAction onSwipeLeft
        {
            set { _onSwipeLeft = value; }
        }
        public UnityAction onSwipeRight
        {
            set { _onSwipeRight = value; }
        }
        public bool isSwipeLeftEnabled
        {
            set { _isSwipeLeftEnabled = value; }
        }
        public bool isSwipeRightEnabled
        {
            set { _isSwipeRightEnabled = value; }
        }
        public UnityAction<GameObject> onTap
        {
            set { _onTap = value; }
        }
        /// <summary>
        /// Must run before updateContents, getCell or clearContents, which all read _dateCells. The
        /// handlers close over this instance's fields, so callbacks and flags set later through the
        /// properties still take effect.
        /// </summary>
        public void init()
        {
            // 子供オブジェクトのDateCellを取得
            DateCell[] dateCells = GetComponentsInChildren<DateCell>();
            _dateCells = new List<DateCell>();
            _dateCells.AddRange(dateCells);
            foreach (DateCell dateCell in _dateCells)
            {
                // Each cell caches its text and image components here; the DateCell methods called
                // later depend on them.
                dateCell.init();
            }

            _touchEventManagr = GetComponent<TouchEventManager>();
            _touchEventManagr.onSwipeLeft = () =>
            {
                if (!_isTouchEnabled)
                {
                    return;
                }
                // A left swipe is forwarded only when a callback is set and left swipes are
                // enabled; otherwise it is silently ignored.
                if (_onSwipeLeft != null)
                {
                    if (_isSwipeLeftEnabled)
                    {
                        _onSwipeLeft();
                    }
                }
            };
            _touchEventManagr.onSwipeRight = () =>
            {
                if (!_isTouchEnabled)
                {
                    return;
                }
                if (_onSwipeRight != null)
                {
                    if (_isSwipeRightEnabled)
                    {
                        _onSwipeRight();
                    }
                }
            };
            // Taps pass the touched GameObject on and are gated only by the master switch, with no
            // per-kind flag.
            _touchEventManagr.onTap = (GameObject obj) =>
            {
                if (!_isTouchEnabled)
                {
                    return;
                }
                if (_onTap != null)
                {
                    _onTap(obj);
                }
            };
        }

        /// <summary>
        /// showDate selects the displayed year and month, and its day is ignored; nowDate decides
        /// past and today marking; a null userStoryLotteries skips stamps.
        /// </summary>
        public void updateContents(DateTime showDate, DateTime nowDate, List<Lotterie> userStoryLotteries)
        {
            Debug.Log("カレンダー更新");
            // Removes last month's stamps, labels and numbers; cells after the final day are never
            // visited by the loop below, so this call is what blanks them.
            clearContents();
            // Running index into _dateCells across all weeks; a 31-day month starting on Saturday
            // yields 6 blank entries plus 31 days, so at least 37 cells are needed.
            int num = 0;
            foreach (int[] weeks in this.getMonth(showDate.Year, showDate.Month))
            {
                // Column within the week row: 0 is Sunday and 6 is Saturday, because getMonth pads
                // the first row and ends each row on Saturday.
                int week = 0;
                foreach (int day in weeks)
                {
                    bool isPast = false;
                    bool isToday = false;
                    // Past is decided at the first differing unit: an earlier year, an earlier
                    // month of the same year, or an earlier day of the same month. Example:
                    // viewing month 3 while now is month 5 marks every day past; viewing month 5
                    // with now on day 5 marks days 1 to 4 past and day 5 today.
                    if (showDate.Year < nowDate.Year)
                    {
                        isPast = true;
                    }
                    if (showDate.Year == nowDate.Year && showDate.Month < nowDate.Month)
                    {
                        isPast = true;
                    }
                    if (showDate.Year == nowDate.Year && showDate.Month == nowDate.Month && day < nowDate.Day)
                    {
                        isPast = true;
                    }
                    if (showDate.Year == nowDate.Year && showDate.Month == nowDate.Month && day == nowDate.Day)
                    {
                        isToday = true;
                    }

                    // 文字列に変化
                    if (day != 0)
                    {
                        // Unpadded year/month/day, so month 3 day 5 ends in /3/5; lottery date
                        // strings must use the same form to match, and Find takes only the first
                        // match.
                        string cellDateStr = showDate.Year + "/" + showDate.Month + "/" + day;
                        if (userStoryLotteries != null)
                        {
                            Lotterie storyLottery = userStoryLotteries.Find(lottery =>
                            {
                                return lottery.date == cellDateStr;
                            });
                            if (storyLottery != null)
                            {
                                // The stamp is added before setDate, which only changes text and
                                // base sprite, so the stamp stays.
                                setStamp(_dateCells[num], storyLottery.story);
                            }
                        }
                    }

                    // Runs for padding cells too, giving them the blank past base.
                    _dateCells[num].setDate(day, isPast, isToday);

                    // Weekend colours are applied after setDate and also to padding cells, whose
                    // text is empty so nothing shows.
                    if (week == 6)
                    {
                        _dateCells[num].setColor(GameDefine.Color.CALENDAR_SAT);
                    }

                    if (week == 0)
                    {
                        _dateCells[num].setColor(GameDefine.Color.CALENDAR_SUN);
                    }

                    // 季節イベント
                    if (_events != null)
                    {
                        // Built for padding cells as well, ending in /0; an event matches them
                        // only if its date string has that form.
                        string dateString = showDate.Year + "/" + showDate.Month + "/" + day;
                        CalendarEvent evnt = _events.Find(e =>
                        {
                            return e.date == dateString;
                        });
                        if (evnt != null)
                        {
                            Debug.Log(evnt.label_code);
                            // A null sprite from the label manager makes setEventLabel return
                            // without adding anything.
                            _dateCells[num].setEventLabel(CalendarEventLabelManager.getSprite(evnt.label_code));
                        }
                    }

                    week++;
                    num++;
                }
            }
        }
        
        /// <summary>
        /// Requires init first; each cell resets its number, base and colour and destroys its stamp
        /// and event label.
        /// </summary>
        void clearContents()
        {
            foreach(DateCell cell in _dateCells)
            {
                cell.clearDate();
            }
        }
        
        /// <summary>
        /// Places a finished stamp at its resting spot, local (0, -8) in the cell;
        /// playGetStampEffect tweens to the same offset, so both end up identical.
        /// </summary>
        void setStamp(DateCell cell, Story story)
        {
            Transform cellTf = cell.transform;
            Stamp stamp = Stamp.create();
            Transform stampTf = stamp.transform;
            stampTf.SetParent(cellTf);
            // SetParent keeps world scale by default, so localScale is reset to one afterwards.
            stampTf.localScale = Vector3.one;

            // 数字の上にスタンプを置く
            stampTf.localPosition = new Vector3(0, -8f, 0);
            stamp.setContent(story);
        }

        /// <summary>
        /// date is the day number to stamp and must be in the month last shown, since getCell
        /// returns null otherwise. onComplete runs when the scale tween ends, 1.5 s after the call
        /// (0.5 s delay plus 1 s).
        /// </summary>
        public void playGetStampEffect(int date, Story story, UnityAction onComplete)
        {
            GridLayoutGroup dateGrid = transform.FindChild("Dates").GetComponent<GridLayoutGroup>();
            // The grid layout positions children by sibling order; disabling it first freezes cell
            // positions, so moving the cell to last sibling only brings it to the front in draw
            // order.
            dateGrid.enabled = false;
            // Kept in a field because completion arrives by message name, not delegate; a second
            // call before completion replaces the earlier callback.
            _onCompleteStampEffect = onComplete;
            DateCell cell = getCell(date);
            Transform cellTf = cell.transform;
            cellTf.SetAsLastSibling();
            Stamp stamp = Stamp.create();
            Transform stampTf = stamp.transform;
            RectTransform stampRt = stamp.GetComponent<RectTransform>();
            stampTf.SetParent(cellTf);
            // Starts four times larger at the guide object's world position, then shrinks to
            // normal size while moving into the cell.
            stampTf.localScale = new Vector3(4f,4f,4f);
            stampRt.position = _stampStartPositionGideObj.transform.position;
            stamp.setContent(story);
            Debug.Log("Start position : " + stampRt.position);



            // 移動処理
			iTween.MoveTo(stamp.gameObject, iTween.Hash(
                "position", new Vector3(0, -8f, 0),
                "islocal", true,
                "easetype", iTween.EaseType.easeOutQuart,
                "delay", 0.5f,
                "time", 0.6f
                ));

            // 縮小処理
            iTween.ScaleTo(stamp.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "delay", 0.5f,
                "time", 1f,
                "easetype",
                iTween.EaseType.easeOutBounce,
                "oncomplete", "completeStampEffect",
                "oncompletetarget",
                this.gameObject));

            // The sound plays at 0.9 s, before the move ends at 1.1 s. Invoke finds playSe by
            // name, just as the scale tween names completeStampEffect, so renaming either method
            // silently breaks it.
            this.Invoke("playSe", 0.9f);
        }
        
        /// <summary>
        /// Receives the scale tween's oncomplete message on this GameObject and invokes the stored
        /// callback if one is set.
        /// </summary>
        void completeStampEffect()
        {
            if (_onCompleteStampEffect != null)
            {
                this._onCompleteStampEffect();
            }
        }

        void playSe()
        {
            SoundEffectManager.play(GameDefine.SE_FILE_NAME.stamp);
        }

		// 年月から日付の配列を作成する。
		public IEnumerable<int[]> getMonth(int year, int month)
		{
			// Yields one array per week row, Sunday first; the first row starts with zeros for
			// weekdays before day 1 and the last row is not padded. Example: a 30-day month
			// starting on Wednesday gives 0,0,0,1,2,3,4 first and 26 to 30 last.
			List<int> oneWeek = new List<int>();
			DateTime dt = new DateTime(year, month, 1);

			// DayOfWeek counts Sunday as 0, so this adds exactly as many zeros as there are
			// weekdays before day 1.
			for (var i = 0; i < (int)dt.DayOfWeek; i++)
			{
				oneWeek.Add(0);
			}

            while (dt.Month == month)
			{
				oneWeek.Add(dt.Day);

				if (dt.DayOfWeek == DayOfWeek.Saturday)
				{
					// ToArray copies the row before Clear reuses the list, so arrays already
					// yielded stay intact.
					yield return oneWeek.ToArray();
					oneWeek.Clear();
				}

				dt = dt.AddDays(1);
			}

			// A month ending on Saturday leaves the list empty here, so no empty row is produced.
			if (oneWeek.Count != 0)
			{
				yield return oneWeek.ToArray();
			}
		}

        /// <summary>
        /// Returns the first cell whose current day number equals date, or null when none matches;
        /// date 0 would match a padding cell.
        /// </summary>
        public DateCell getCell(int date)
        {
            DateCell cell = _dateCells.Find(c =>
            {
                return c.date == date;
            });
            return cell;
        }
    }
}
