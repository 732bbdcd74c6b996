// Stand-in for Prism written for this project: commands that call delegates.
using System;
using System.Windows.Input;

namespace Prism.Commands
{
    /// <summary>
    /// An ICommand calling an Action; can execute unless a canExecute function says otherwise.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;
        private readonly Func<bool> _canExecute;

        public DelegateCommand(Action executeMethod) : this(executeMethod, null) { }

        /// <summary>
        /// A null canExecuteMethod is accepted here and means the command can always run, unlike
        /// Prism, which throws ArgumentNullException for it.
        /// </summary>
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecute = canExecuteMethod;
        }

#pragma warning disable CS0067 // ICommand requires the event; nothing here changes whether a command can run
        public event EventHandler CanExecuteChanged;
#pragma warning restore CS0067

        public bool CanExecute() => _canExecute == null || _canExecute();

        public void Execute() => _execute();

        bool ICommand.CanExecute(object parameter) => CanExecute();

        void ICommand.Execute(object parameter) => Execute();
    }

    /// <summary>
    /// An ICommand calling an Action&lt;T&gt; with the command parameter (null gives default(T)).
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Func<T, bool> _canExecute;

        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, null) { }

        /// <summary>
        /// This stub accepts any T and gives default(T) for a null parameter, unlike Prism, which
        /// throws InvalidCastException here when T is a non-nullable value type.
        /// </summary>
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod)
        {
            _execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            _canExecute = canExecuteMethod;
        }

#pragma warning disable CS0067 // ICommand requires the event; nothing here changes whether a command can run
        public event EventHandler CanExecuteChanged;
#pragma warning restore CS0067

        public bool CanExecute(T parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(T parameter) => _execute(parameter);

        bool ICommand.CanExecute(object parameter) => CanExecute(Cast(parameter));

        void ICommand.Execute(object parameter) => Execute(Cast(parameter));

        private static T Cast(object parameter) => parameter == null ? default(T) : (T)parameter;
    }
}
