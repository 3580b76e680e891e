/*
 * Shared cancellation flag that one party sets and others poll; once requested, it stays true for
 * the object's lifetime.
 */
namespace GALVAFEN.Model
{
    public class MyCancellationToken
    {
        public bool IsCancellationRequested { get; private set; }

        public MyCancellationToken()
        {
            this.IsCancellationRequested = false;
         

        }

        /// <summary>
        /// No reset exists, so a fresh instance is needed for each new operation.
        /// </summary>
        public void CancelRequest()
        {
            this.IsCancellationRequested = true;
        }

    }
}
