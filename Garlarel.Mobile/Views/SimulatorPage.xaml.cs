/*
 * Runs a timed progress bar for a quiz simulator page. When the view model reports a loaded
 * question, the page waits a reading time, animates the bar from 0 to 1 over 15 seconds, then asks
 * the view model for the next question. A completed simulator, a wrong answer or leaving the page
 * cancels the wait and the animation, so no question is loaded.
 */
using Garlarel.Mobile.Controls;
using Garlarel.Mobile.Interfaces;
using Garlarel.Mobile.Services;
using Garlarel.Mobile.ViewModels;
using System;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Garlarel.Mobile.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SimulatorPage : BaseView, INavigable
    {
        SimulatorViewModel _viewModel;
        /// <summary>
        /// Set only by AbortProgress while the animation runs; the animation's finished callback
        /// checks it so an aborted run does not load a question.
        /// </summary>
        bool _isAborted;
        CancellationTokenSource _cancellationTokenSource;

        public INavigation Nav => Navigation;
        public PageType PageType { get; set; } = PageType.NavigationModal;

        public SimulatorPage()
        {
            InitializeComponent();            
            // Throws InvalidCastException unless the base view's ViewModel is a
            // SimulatorViewModel.
            _viewModel = (SimulatorViewModel)ViewModel;
        }


        protected override void OnAppearing()
        {
            _viewModel.OnQuestionLoaded += OnQuestionLoaded;
            _viewModel.OnSimulatorCompleted += OnSimulatorCompleted;
            _viewModel.OnWrongAnswerSelected += OnWrongAnswerSelected;

            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            AbortProgress();

            _viewModel.OnQuestionLoaded -= OnQuestionLoaded;
            _viewModel.OnSimulatorCompleted -= OnSimulatorCompleted;
            _viewModel.OnWrongAnswerSelected -= OnWrongAnswerSelected;

            base.OnDisappearing();
        }

        void OnQuestionLoaded(object sender, EventArgs e)
        {
            StartProgress();
        }

        void OnSimulatorCompleted(object sender, EventArgs e)
        {
            AbortProgress();
        }

        void OnWrongAnswerSelected(object sender, EventArgs e)
        {
            AbortProgress();
        }

        async void StartProgress()
        {
            if (!ProgressBar.IsVisible) return;

            // Cancels any earlier delay or animation first; the flag is reset again afterwards
            // because AbortProgress may set it.
            _isAborted = false;
            AbortProgress();

            ProgressBar.Progress = 0;
            _isAborted = false;
            _cancellationTokenSource = new CancellationTokenSource();

            // ContinueWith also runs after cancellation, so IsCanceled is what stops a cancelled
            // wait from starting the animation.
            await Task.Delay(GetReadingTime(), _cancellationTokenSource.Token).ContinueWith(t =>
            {
                if (!t.IsCanceled)
                {
                    // Updates every 480 ms over 15000 ms, moving Progress linearly from 0 to 1.
                    ProgressBar.Animate("SetProgress", (arg) => ProgressBar.Progress = arg, 480, 15000, Easing.Linear, async (arg1, arg2) =>
                    {
                        if (!_isAborted)
                        {
                            await _viewModel.LoadQuestion();
                        }
                    });
                }
            });
        }


        void AbortProgress()
        {
            // Nothing was started while the bar is hidden, so there is nothing to cancel.
            if (!ProgressBar.IsVisible) return;

            _cancellationTokenSource?.Cancel();

            if (ProgressBar.AnimationIsRunning("SetProgress"))
            {
                _isAborted = true;
                ProgressBar.AbortAnimation("SetProgress");
            }
        }


        /// <summary>
        /// For a MediaDuration of 25 this returns 25000 ms; for 10 or less it returns 10000 ms.
        /// </summary>
        int GetReadingTime()
        {
            int time = 10000;
            if (_viewModel.Question.MediaDuration > 10)
            {
                time = _viewModel.Question.MediaDuration * 1000;
            }

            return time;
        }
    }
}
