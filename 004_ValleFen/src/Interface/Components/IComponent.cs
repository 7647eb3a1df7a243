namespace ValleFen.Interface.Components
{
    public interface IComponent
    {
        /// <summary>
        /// A copy for a child injector.
        /// </summary>
        IComponent Clone();
    }
}
