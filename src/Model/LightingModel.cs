namespace Ixtelin.Synapse3.Model
{
    /// <summary>
    /// Lighting of the view; nothing of it is used yet.
    /// </summary>
    public class LightingModel
    {
    }
}
