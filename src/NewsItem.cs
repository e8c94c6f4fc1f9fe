/*
 * Cell for one news entry. It sets both images from the entry's sprites, fills whichever text
 * fields are assigned and hides the body when the entry has none. The date is shown either as a
 * localized "ago" phrase or as a formatted date, chosen by _dateReference.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Lanretor.PlayFab;

public class NewsItem : ListScrollableItem<PlayFabNewsEntry> {

	public const int MINUTES_IN_HOUR = 60;
	public const int HOURS_IN_DAY = 24;
	/// <summary>
	/// Day cutoff: a difference of 28 days or more switches the date to months.
	/// </summary>
	public const int DAYS_IN_MONTH = 28;

	public Image thumbnailImage;
	public Image fullImage;
	public Text subtitle;
	public Text shortTitle;
	public Text longTitle;
	public Text body;
	public Text duration;

	[SerializeField] private NewsDateReference _dateReference;

	/// <summary>
	/// Picks the largest unit under its cutoff and truncates: under 60 minutes gives minutes, under
	/// 24 hours gives hours, under 28 days gives days. For example, 90 minutes gives hours "1" and
	/// 27.9 days gives days "27".
	/// </summary>
	private static string GetDateDifferenceLocalized(System.DateTime firstDate, System.DateTime secondDate) {

		System.TimeSpan difference = firstDate.Subtract (secondDate);

		if (difference.TotalMinutes < MINUTES_IN_HOUR) {
			return Localizer.GetFormattedText ("common.duration.ago.minute", ((int)difference.TotalMinutes).ToString ());
		} else if (difference.TotalHours < HOURS_IN_DAY) {
			return Localizer.GetFormattedText ("common.duration.ago.hours", ((int)difference.TotalHours).ToString ());
		} else if (difference.TotalDays < DAYS_IN_MONTH) {
			return Localizer.GetFormattedText ("common.duration.ago.days", ((int)difference.TotalDays).ToString ());
		}

		// At least 1, since 28 to 30 days can fall within one calendar month.
		int monthDiff = Mathf.Max(1, MonthDifference(firstDate, secondDate));
		return Localizer.GetFormattedText ("common.duration.ago.months", monthDiff.ToString ());
	}

	/// <summary>
	/// Counts calendar-month steps and ignores the day, taking the absolute value so argument order
	/// does not matter. For example, month 3 of one year against month 11 of the year before gives
	/// |(3-11)+12*1| = 4.
	/// </summary>
	static int MonthDifference(System.DateTime lValue, System.DateTime rValue)
	{
		return Mathf.Abs((lValue.Month - rValue.Month) + 12 * (lValue.Year - rValue.Year));
	}

	/// <summary>
	/// NewsFrame calls this again after each image fetch, so sprites that were not yet fetched at
	/// SetData get filled in later.
	/// </summary>
	public void UpdateImages() {
		SetImage (fullImage, currentEntry.fullImageSprite, loadingSpinner);
		SetImage (thumbnailImage, currentEntry.thumbnailSprite, loadingSpinner);
	}

	public override void SetData(PlayFabNewsEntry entry){
		currentEntry = entry;

		UpdateImages ();

		if(subtitle != null){
			subtitle.text = entry.subtitle;
		}
		if (shortTitle != null) {
			shortTitle.text = entry.shortTitle;
		}
		if (longTitle != null) {
			longTitle.text = entry.longTitle;
		}
		if (body != null) {
			if(entry.body != null) {
				body.gameObject.SetActive(true);
				body.text = entry.body;
			} else {
				body.gameObject.SetActive(false);
			}
		}
		System.DateTime localDate;
		// The date text is updated only when entry.date parses. DaysAgo compares the current UTC
		// time with the parsed date converted to UTC; ActualDate shows a month abbreviation, a
		// two-digit day and a four-digit year.
		if (duration != null && System.DateTime.TryParse(entry.date, out localDate)) {
			if (_dateReference == NewsDateReference.DaysAgo) {
				duration.text = GetDateDifferenceLocalized (System.DateTime.UtcNow, localDate.ToUniversalTime ());
			} else if (_dateReference == NewsDateReference.ActualDate) {
				duration.text = localDate.ToString ("MMM-dd-yyyy");
			}
		}
	}
}
