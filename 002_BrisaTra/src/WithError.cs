/*
 * Keeps one last-error message and flag for subclasses: SetError overwrites both, ResetError
 * clears them, and HasError and GetError only read them.
 */
namespace BrisaTra
{
    public class WithError
    {

        public void ResetError()
        {
            error = "";
            hasError = false;
        }

        public bool HasError() { return hasError; }

        public void SetError(string message)
        {
            error = message;
            hasError = true;
        }

        public string GetError()
        {
            return error;
        }

        #region Member variables

        private string error = "";
        private bool hasError = false;

        #endregion
    }

}
