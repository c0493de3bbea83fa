// The status of an AsyncOpResult, set by its SetStatus and read by its status property; it names no values.
public enum E_Status
{
}
