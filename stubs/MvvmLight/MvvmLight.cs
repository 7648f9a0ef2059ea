// Stand-in of MVVM Light (GalaSoft.MvvmLight): the members that Snap a Calorie calls.
using System;
using System.ComponentModel;
using System.Windows.Input;

namespace GalaSoft.MvvmLight
{
    public class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        // There is no designer here: the code always runs on the phone.
        public bool IsInDesignMode
        {
            get { return false; }
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace GalaSoft.MvvmLight.Command
{
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;

        public RelayCommand(Action<T> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            execute((T)parameter);
        }
    }
}

namespace GalaSoft.MvvmLight.Messaging
{
    // Placeholder: the app names this namespace but uses nothing in it.
    public class Messenger
    {
    }
}
