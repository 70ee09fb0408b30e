/*
 * Contract for a named component with a bool-returning OnCreate step.
 */
namespace TelbeRen.ValiFrame.Base
{
    public interface IVFComponentClass
    {
        bool OnCreate();
        string Name { get; }
    }
}
