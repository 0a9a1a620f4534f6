/*
 * Keeps the player's settings and timestamps in static fields that are mirrored to PlayerPrefs
 * under "pmf_user_" keys. Load must run before the properties are read, because until then the
 * fields hold only their initializers; each setter writes through to PlayerPrefs immediately.
 * DateTimes are stored as tick strings, and the sound, voice and notification flags use an
 * inverted encoding in which 0 means enabled.
 */
using System;
using UnityEngine;


public class UserSaveData : MonoBehaviour
{
	public enum eControl
	{
		tilt_floor = 1,
		tilt_natural = 2,
		tilt_wall = 3,
		tilt_ceil = 4,
		touch_j = 5,
		touch = 6,
		touch_d = 7,
		MAX
	}
	
	public static void Load()
	{
		// A missing key reads as 0, which maps to true, so sound, voice and notifications start
		// out enabled on a first run.
		_isSoundEnabled = PlayerPrefs.GetInt("pmf_user_issoundenabled", 0) == 0;
		_isVoiceEnabled = PlayerPrefs.GetInt("pmf_user_isvoiceenabled", 0) == 0;
		_isNotificationEnabled = PlayerPrefs.GetInt("pmf_user_isnotificationenabled", 0) == 0;
		// When nothing is saved, the control defaults to tilt_floor (1).
		_control = (eControl)PlayerPrefs.GetInt("pmf_user_control", (int)eControl.tilt_floor);
		_tiltType = (eTiltType)PlayerPrefs.GetInt("pmf_user_tiltType", 0);
		// Defaults to float.MaxValue when nothing is saved, which matches the field initializer.
		_lastPosOnMap = PlayerPrefs.GetFloat("pmf_user_last_pos_on_map", float.MaxValue);
		_isCherryAdded = PlayerPrefs.GetInt("pmf_user_ischerryadded", 0) == 1;
		// Dates round-trip through their Ticks as decimal strings; the default "0" parses to tick
		// 0, which is DateTime.MinValue.
		_lastLogoShowedDate = new DateTime(long.Parse(PlayerPrefs.GetString("pmf_user_lastlogoshoweddate", "0")));
		_needControlChange = PlayerPrefs.GetInt("pmf_user_needControlChange", 0) == 1;
		_lastPlayDate = new DateTime(long.Parse(PlayerPrefs.GetString("pmf_user_lastPlayDate", "0")));
		_isIntroShowed = PlayerPrefs.GetInt("pmf_user_isIntroShowed", 0) == 1;
		_isControlSelectShowed = PlayerPrefs.GetInt("pmf_user_isControlSelectShowed", 0) == 1;
		_lastDailyRewardTime = new DateTime(long.Parse(PlayerPrefs.GetString("pmf_user_lastDailyRewardTime", "0")));
		_version = PlayerPrefs.GetString("pmf_user_version", string.Empty);
		_isFreeOnIOS = PlayerPrefs.GetInt("pmf_user_ifoios", 0) != 0;
	} // func
	
	private static bool _isSoundEnabled = false;
	public static bool IsSoundEnabled
	{
		get { return _isSoundEnabled; }
		set
		{
			_isSoundEnabled = value;
			// This is the inverse of Load: true is written as 0 and false as 1.
			PlayerPrefs.SetInt("pmf_user_issoundenabled", _isSoundEnabled?0:1);
		}
	}

	private static bool _isVoiceEnabled = false;
	public static bool IsVoiceEnabled
	{
		get { return _isVoiceEnabled; }
		set
		{
			_isVoiceEnabled = value;
			PlayerPrefs.SetInt("pmf_user_isvoiceenabled", _isVoiceEnabled ? 0 : 1);
		}
	}
	
	private static bool _isNotificationEnabled = false;
	public static bool IsNotificationEnabled
	{
		get { return _isNotificationEnabled; }
		set
		{
			_isNotificationEnabled = value;
			PlayerPrefs.SetInt("pmf_user_isnotificationenabled", _isNotificationEnabled ? 0 : 1);
		}
	}

	private static eControl _control;
	public static eControl Control
	{
		get { return _control; }
		set
		{
			_control = value;
			PlayerPrefs.SetInt("pmf_user_control", (int)_control);
		}
	}

	private static eTiltType _tiltType;
	public static eTiltType TiltType
	{
		get { return _tiltType; }
		set
		{
			_tiltType = value;
			PlayerPrefs.SetInt("pmf_user_tiltType", (int)_tiltType);
		}
	}


	
	private static float _lastPosOnMap = float.MaxValue;
	public static float LastPosOnMap
	{
	    get { return _lastPosOnMap; }
	    set
	    {
	        _lastPosOnMap = value;
			PlayerPrefs.SetFloat("pmf_user_last_pos_on_map", _lastPosOnMap);
	    }
	}

	private static bool _isCherryAdded = false;
	public static bool IsCherryAdded
	{
		get { return _isCherryAdded; }
		set
		{
			_isCherryAdded = value;
			PlayerPrefs.SetInt("pmf_user_ischerryadded", _isCherryAdded?1:0);
		}
	}
	
	private static DateTime _lastLogoShowedDate = default(DateTime);
	public static DateTime LastLogoShowedDate
	{
		get { return _lastLogoShowedDate; }
		set
		{
			_lastLogoShowedDate = value;
			// Ticks are written as a string because PlayerPrefs has no 64-bit integer setter.
			PlayerPrefs.SetString("pmf_user_lastlogoshoweddate", _lastLogoShowedDate.Ticks.ToString());
		}
	}

	private static bool _needControlChange = false;
	public static bool NeedControlChange
    {
		get { return _needControlChange; }
        set
        {
			_needControlChange = value;
			PlayerPrefs.SetInt("pmf_user_needControlChange", _needControlChange?1:0);
		}
	 }
	
	private static DateTime _lastPlayDate = default(DateTime);
	public static DateTime LastPlayDate
	{
		get { return _lastPlayDate; }
		set
		{
			_lastPlayDate = value;
			PlayerPrefs.SetString("pmf_user_lastPlayDate", _lastPlayDate.Ticks + string.Empty);
		}
	}
	


	/// <summary>
	/// This matches only when the stored value is exactly today's midnight.
	/// </summary>
	public static bool NeedLogoShow()
	{
	    // Splash stores DateTime.Now.Date after showing the logos, so they appear at most once per
	    // calendar day. The unsaved default, MinValue, always differs from today, so a first run
	    // shows them.
	    var today = DateTime.Now.Date;
	    return LastLogoShowedDate != today;
	} // func

	public static bool NeedControlChangeShow()
	{
		// Days is the whole-day part of the difference, truncated, and Abs also covers a
		// LastPlayDate in the future. For example, 3 days 23 hours ago gives Days 3 and returns
		// false, while 4 days ago returns true. A LastPlayDate that was never set is MinValue, so
		// the result is true.
		var diff = DateTime.Now - LastPlayDate;		
		return Mathf.Abs(diff.Days) > 3;
	}

	private static bool _isIntroShowed = false;
	public static bool IsIntroShowed // 가장 처음 인트로
	{
		get { return _isIntroShowed; }
		set
		{
			_isIntroShowed = value;
			PlayerPrefs.SetInt("pmf_user_isIntroShowed", _isIntroShowed?1:0);
		}
	}

	private static bool _isControlSelectShowed = false;
	public static bool IsControlSelectShowed
	{
		get { return _isControlSelectShowed; }
		set
		{
			_isControlSelectShowed = value;
			PlayerPrefs.SetInt("pmf_user_isControlSelectShowed", _isControlSelectShowed ? 1 : 0);
		}
	}

	private static DateTime _lastDailyRewardTime = default(DateTime);
	public static DateTime LastDailyRewardTime
	{
		get { return _lastDailyRewardTime; }
		set
		{
			_lastDailyRewardTime = value;
			PlayerPrefs.SetString("pmf_user_lastDailyRewardTime", _lastDailyRewardTime.Ticks + string.Empty);
		}
	}

	private static string _version = string.Empty;
	public static string Version
	{
		get { return _version; }
		set
		{
			_version = value;
			PlayerPrefs.SetString("pmf_user_version", value);
		}
	}

	private static bool _isFreeOnIOS = false;
	public static bool IsFreeOnIOS
	{
		get { return _isFreeOnIOS; }
		set
		{
			_isFreeOnIOS = value;
			PlayerPrefs.SetInt("pmf_user_ifoios", value?1:0);
		}
	}
}
