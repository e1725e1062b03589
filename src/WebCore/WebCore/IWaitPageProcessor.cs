namespace WebCore
{
    /// <summary>
    /// Callbacks a wait page uses to show progress for a session and to learn when background work
    /// ends or is cancelled.
    /// </summary>
    public interface IWaitPageProcessor
    {
        /// <summary>
        /// Allows to give a custom message to the wait about the work being done in background
        /// </summary>
        string GetMessage(string sessionId);
        /// <summary>
        /// Allows to add a custom title that will be showed in the title bar of the wait page.
        /// </summary>
        string GetTitle(string sessionId);
        /// <summary>
        /// Allows to let the waiting page know if the background work is done or not. It will be called for each iteration.
        /// </summary>
        bool IsDone(string sessionId);
        /// <summary>
        /// Called when the processor is done.
        /// </summary>
        void OnDone(string sessionId);

        void OnCancel(string sessionId);

        void OnStart(string sessionId);

        string CancelReturnURL(string sessionId);
    }
}
