using Prism.Commands;
using Prism.Mvvm;

namespace Infrastructure.BaseClasses
{
    /// <summary>
    /// Base of the modules' view models: property change notification (SetProperty from BindableBase),
    /// a title, and navigation by path through NavigateCommand.
    /// </summary>
    public abstract class BaseViewModel : BindableBase
    {
        private string _title;
        private DelegateCommand<string> _navigateCommand;

        public string Title
        {
            get { return _title; }
            set { SetProperty(ref _title, value); }
        }

        /// <summary>
        /// Bound by views to navigation buttons; the parameter is the target path.
        /// </summary>
        public DelegateCommand<string> NavigateCommand
        {
            get { return _navigateCommand ?? (_navigateCommand = new DelegateCommand<string>(Navigate)); }
        }

        /// <summary>
        /// Navigates to the given path; view models that navigate override it.
        /// </summary>
        protected virtual void Navigate(string path)
        {
        }
    }
}
