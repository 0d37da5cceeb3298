/*
 * View model for the error screen. The error type decides both the button caption and whether the
 * warning link is shown, and its setter raises change notifications for those derived properties.
 * Heading and detail texts are set by callers and announced on each assignment, and the two
 * overrides turn navigation and help requests into change notifications.
 */
using System.Windows;

namespace Autodesk.ProcessPower.ProjectManagerUI
{    
    class P360OpenProject_ErrorMessageViewModel : P360OpenProjectViewModel
    {
        public P360OpenProject_ErrorMessageViewModel()
        {
            ErrType = ErrorType.None;
        }
        public enum ErrorType
        {
            None = 0,
            NoHub = 1,
            NoBIMProject = 2,
            NoPermission = 3,
            NoEntitlement = 4
        };

        public Visibility C4RWarningVisibility
        {
            get
            {
                // Only NoEntitlement shows the warning link; None, NoHub, NoBIMProject and
                // NoPermission collapse it.
                return ErrType == ErrorType.NoEntitlement ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private ErrorType _errType;
        public ErrorType ErrType
        {
            get { return _errType; }
            // The caption and the link's visibility depend on the type, so both are announced.
            set { _errType = value; RaisePropertyChanged("ButtonText"); RaisePropertyChanged("C4RWarningVisibility"); }
        }

        public string ButtonText
        {
            get
            { 
                // The caption follows the same split as the click handler: NoPermission gets the
                // join-project text, NoEntitlement gets Close, and every other type, None
                // included, falls through to Learn More.
                if (this.ErrType == ErrorType.NoPermission)
                    return PnIDModeler.Resources.ResourceMain.ErrorMSGJoinProject;
                else  if(this.ErrType == ErrorType.NoEntitlement)
                    return PnIDModeler.Resources.ResourceMain.Close;
                return PnIDModeler.Resources.ResourceMain.ErrorMSGLearnMore; 
            }
        }

        private string _ErrorHeading;
        public string ErrorHeading
        {
            get { return _ErrorHeading; }
            set {
                _ErrorHeading = value;
                RaisePropertyChanged("ErrorHeading");
            }
        }

        private string _ErrorDetail;
        public string ErrorDetail
        {
            get { return _ErrorDetail; }
            set {
                _ErrorDetail = value;
                RaisePropertyChanged("ErrorDetail");
            }
        }

        /// <summary>
        /// Navigation is signalled only by raising PropertyChanged with the method's name, so a
        /// listener for that name must perform the move.
        /// </summary>
        public override void MoveToNextScreen(object obj)
        {
            RaisePropertyChanged("MoveToNextScreen");
        }
        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged("HelpInvoked");
        }
    }
}
