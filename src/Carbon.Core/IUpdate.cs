/*
 * A per-tick hook that ServiceFacade.Update calls on registered services.
 */
namespace Carbon.Core
{
    public interface IUpdate
    {
        void Update();
    }
}
