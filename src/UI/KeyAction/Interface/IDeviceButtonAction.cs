namespace Galbetor.UI.KeyAction.Interface
{
    /// <summary>
    /// What a button can be set to do.
    /// </summary>
    public interface IBareButtonAction
    {
        string Name { get; }
    }
    /// <summary>
    /// One button of the device, by its position in the profile packet.
    /// </summary>
    public interface IDeviceButtonAction
    {
        int Index { get; }
        IBareButtonAction DefaultAction { get; }
    }
}
