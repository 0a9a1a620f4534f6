/// <summary>
/// Analytics events. The member name is the event name the services receive.
/// </summary>
public enum eEvent
{
	first_launch,
	app_exit,
	purchase,
	first_iap,
	cancel_purchase,
	iap_click,
	iap_cancel,
	options_visit,
	options_sound,
	options_voice,
	options_control_dratanex,
	options_new_language,
	Send_Gift,
	DrataNexSelectGame,
	LevelCompleted
}
