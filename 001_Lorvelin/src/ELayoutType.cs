// The event the event screen has selected.
public enum ELayoutType
{
	EventDailySolo,
	EventFriendSolo,
	EventMisson
}
