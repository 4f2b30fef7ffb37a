/*
 * Services get SetUp in dependency order and TearDown in reverse order.
 */
namespace Carbon.Core.Services
{
    public interface ISetUp
    {
        void SetUp();

        void TearDown();
    }
}
