/*
 * A service declaring IUse<T> is handed the registered T through Bind and Unbind.
 */
namespace Carbon.Core.Services
{
    public interface IUse<T>
    {
        void Bind(T service);

        void Unbind(T service);
    }
}
