/*
 * Parameterless callback signature that passes no data to its receiver.
 */
namespace Facebook.Unity
{
    public delegate void InitDelegate();
}
