namespace Autodesk.ProcessPower.ProjectManagerUI
{
    /// <summary>
    /// View Model for filler view, and next page control
    /// </summary>
    internal class P360OpenProject_FillerViewModel : P360OpenProjectViewModel
    {
        /// <summary>
        /// Move to next page when Next button is invoked
        /// </summary>
        /// <param name="obj">command parameter passed in</param>
        public override void MoveToNextScreen(object obj)
        {
            // The dialog listens for this name; it is an event signal, not a real property.
            RaisePropertyChanged("MoveToNextScreen");
        }

        /// <summary>
        /// Help button invocation
        /// </summary>
        /// <param name="obj">command parameter passed in</param>
        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged("HelpInvoked");
        }
    }
}
