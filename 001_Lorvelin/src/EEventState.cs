// The state of an event in the event screens.
public enum EEventState
{
	Cooling
}
