/*
 * View model for the progress screen, whose bar value advances in two step sizes. Callers use
 * MajorProgress or MinorProgress, each adding its increment to ProgressValue. Every property
 * setter raises a change notification so the bound screen updates.
 */
using PnIDModeler.Resources;

namespace Autodesk.ProcessPower.ProjectManagerUI
{
    class P360OpenProject_ProgressViewModel : P360OpenProjectViewModel
    {
        private double _ProgressValue;
        private string _ProgressText;
        private string _MainText;

        public double MajorIncrement { get; set; }
        public double MinorIncrement { get; set; }
        public double PercentageAvailableForMajorIncrements { get; set; }
        public double PercentageAvailableForMinorIncrements { get; set; }
        public void MajorProgress()
        {
          ProgressValue += MajorIncrement;
        }
        public void MinorProgress()
        {
            ProgressValue += MinorIncrement;
        }

        public double ProgressValue
        {
            get { return _ProgressValue; }
            set
            {
                _ProgressValue = value;
                RaisePropertyChanged("ProgressValue");
            }
        }

        public string ProgressText
        {
            get { return _ProgressText; }
            set
            {
                _ProgressText = value;
                RaisePropertyChanged("ProgressText");
            }
        }

        public string MainText
        {
            get { return _MainText; }
            set
            {
                _MainText = value;
                RaisePropertyChanged("MainText");
            }
        }


        public override void MoveToNextScreen(object obj)
        {
            RaisePropertyChanged("MoveToNextScreen");
        }
        public override void HelpInvoked(object obj)
        {
            RaisePropertyChanged("HelpInvoked");
        }

        public P360OpenProject_ProgressViewModel()
        {
            ProgressText = "";
            ProgressValue = 0;

            // Half the range is shared by the major steps: 50 / 5 gives 10 per step, so five
            // MajorProgress calls add 50.
            PercentageAvailableForMajorIncrements = 50;
            MajorIncrement = PercentageAvailableForMajorIncrements / 5;

            PercentageAvailableForMinorIncrements = 50;
            // Minor steps add 1 each, so fifty MinorProgress calls fill the other half; nothing
            // caps ProgressValue, so extra calls keep raising it past 100.
            MinorIncrement = 1;
        }

    }
}
