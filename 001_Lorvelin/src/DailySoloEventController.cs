/// <summary>
/// The Daily Solo event's state. So far only what the battle reads: the event's current time slot.
/// </summary>
public class DailySoloEventController : MonoSingleton<DailySoloEventController>
{
	public int dailySoloTimeSlot;
}
