/*
 * Sends Command with a byte payload over Connection and returns the reply; the retry variant
 * defaults to one retry.
 */
namespace Aura.Core.Common.Interfaces
{
    public interface IEcuRequest
    {
        IEcuConnection Connection { get; }
        int RetrySleep { get; set; }
        byte Command { get; set; }
        IEcuResponse SendRequest(params byte[] payload);
        IEcuResponse SendRequestRetry(int retryCount = 1, params byte[] payload);
    }
}
