/*
 * Contract for a named object that can be set from a string.
 */
namespace TelbeRen.ValiFrame.Base
{
    public interface IVFObject
    {
        string Name { get; set; }

        bool FromString(string str);
    }
}
