// The state an AsyncOpResult carries; nothing in the game names a value of it.
public enum E_Status
{
}
