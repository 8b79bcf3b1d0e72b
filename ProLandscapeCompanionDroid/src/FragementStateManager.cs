/*
 * Holds a one-shot flag: a stack-reset request set here is reported once, then cleared.
 */
namespace ProLandscapeCompanion.Droid
{
    class FragementStateManager
    {
        bool _reset = false;

        public FragementStateManager()
        {
        }

        public void ResetStackOnNextNavigation()
        {
            _reset = true;
        }

        public bool GetResetStatus()
        {
            bool reset = _reset;
            // Cleared on read, so a second call returns false until another reset request.
            _reset = false;
            return reset;
        }
    }
}
