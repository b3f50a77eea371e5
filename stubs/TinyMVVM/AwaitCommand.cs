// Stand-in for TinyMVVM (not served here): only the members Evrelor calls, written from its callers.
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TinyMVVM
{
    /// <summary>
    /// Command whose action gets a TaskCompletionSource: the command cannot execute again until
    /// the action completes it (with any result, fault or cancellation).
    /// </summary>
    public class AwaitCommand : ICommand
    {
        private readonly Action<object, TaskCompletionSource<bool>> execute;
        private bool running;

        public AwaitCommand(Action<object, TaskCompletionSource<bool>> execute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return !running;
        }

        /// <summary>
        /// Runs the action at once; an exception it throws is passed on and frees the command.
        /// CanExecuteChanged is raised on the caller's synchronization context.
        /// </summary>
        public void Execute(object parameter)
        {
            if (running)
            {
                return;
            }

            var tcs = new TaskCompletionSource<bool>();
            var context = SynchronizationContext.Current;
            SetRunning(true);
            try
            {
                execute(parameter, tcs);
            }
            catch
            {
                SetRunning(false);
                throw;
            }

            tcs.Task.ContinueWith(_ =>
            {
                if (context != null)
                {
                    context.Post(__ => SetRunning(false), null);
                }
                else
                {
                    SetRunning(false);
                }
            }, TaskContinuationOptions.ExecuteSynchronously);
        }

        private void SetRunning(bool value)
        {
            if (running == value)
            {
                return;
            }

            running = value;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    /// <summary>AwaitCommand with a typed parameter (null gives default(T)).</summary>
    public class AwaitCommand<T> : AwaitCommand
    {
        public AwaitCommand(Action<T, TaskCompletionSource<bool>> execute)
            : base(Wrap(execute))
        {
        }

        private static Action<object, TaskCompletionSource<bool>> Wrap(Action<T, TaskCompletionSource<bool>> execute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException(nameof(execute));
            }

            return (parameter, tcs) => execute(parameter == null ? default(T) : (T)parameter, tcs);
        }
    }
}
