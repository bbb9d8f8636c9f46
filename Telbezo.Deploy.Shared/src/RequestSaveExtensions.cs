using Proto;
using Telbezo.Deploy.Shared;

namespace Telbezo.Deploy
{
    public static class RequestSaveExtensions
    {
        /// <summary>
        /// RequestAsync that never throws: a timeout, dead letter or wrong reply type comes back as
        /// IsError with the exception's message.
        /// </summary>
        public static async Task<RequestSaveResult<T>> RequestSave<T>(this IRootContext context, PID pid, object message, TimeSpan timeout)
        {
            try
            {
                var response = await context.RequestAsync<T>(pid, message, timeout);
                return new RequestSaveResult<T>(response, false, string.Empty);
            }
            catch (Exception ex)
            {
                return new RequestSaveResult<T>(default, true, ex.GetBaseException().Message);
            }
        }
    }
}

namespace Telbezo.Deploy.Shared
{
    public record RequestSaveResult<T>(T? Response, bool IsError, string Msg);
}
