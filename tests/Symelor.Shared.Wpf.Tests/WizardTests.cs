/*
 * Tests wizard navigation with step subclasses that write to the shared Data.Log: "N+" on
 * activation, "N-" on deactivation and "N closing" on close. The three-step wizard adds "closed"
 * when it closes. Each test then compares the whole log with the exact order of calls. Step flags
 * decide which of Next, Back, Cancel and Finish take effect. A step can also refuse Next or cancel
 * the wizard itself.
 */
using System.Collections.Generic;
using Symelor.Shared.Wpf.Wizard;
using Xunit;

namespace Symelor.Shared.Wpf.Tests
{
    /// <summary>
    /// Drives a wizard's steps through WizardNavigatorBase, the window-free part of WizardBase
    /// (WizardBase itself cannot be loaded without WPF: GetWizardWindow returns a Window).
    /// </summary>
    public class WizardTests
    {
        public class Data
        {
            /// <summary>
            /// This is the one log that every step and the wizard append to, and each test asserts
            /// its full sequence.
            /// </summary>
            public List<string> Log = new List<string>();
        }

        private class Step : WizardStepBase<Data>
        {
            private readonly string _Name;

            /// <summary>
            /// The flags go to the base in the order next, back, abort, finish.
            /// </summary>
            public Step(string name, bool canNext, bool canBack, bool canAbort, bool canFinish)
                : base(canNext, canBack, canAbort, canFinish)
            {
                _Name = name;
            }

            /// <summary>
            /// When set, OnNext returns null instead of the base result, and the wizard then stays
            /// on this step without deactivating it.
            /// </summary>
            public bool RefuseNext { get; set; }

            public bool CancelOnActivation { get; set; }

            public override void OnClosing()
            {
                DataContext.Log.Add(_Name + " closing");
            }

            protected override void OnActivated()
            {
                DataContext.Log.Add(_Name + "+");

                // Cancelling while the step activates closes the wizard straight away: "2
                // closing", "2-", then "closed".
                if (CancelOnActivation)
                {
                    Cancel();
                }
            }

            protected override void OnDeactivated()
            {
                DataContext.Log.Add(_Name + "-");
            }

            protected override IWizardStep OnNext()
            {
                return RefuseNext ? null : base.OnNext();
            }
        }

        private class StepOne : Step
        {
            /// <summary>
            /// Next and abort are on; back and finish are off.
            /// </summary>
            public StepOne() : base("1", true, false, true, false) { }
        }

        private class StepTwo : Step
        {
            /// <summary>
            /// Only next and back are on, so this step cannot cancel through the button.
            /// </summary>
            public StepTwo() : base("2", true, true, false, false) { }
        }

        private class StepThree : Step
        {
            /// <summary>
            /// The last step can only go back or finish.
            /// </summary>
            public StepThree() : base("3", false, true, false, true) { }
        }

        private class Wizard : WizardNavigatorBase<Data>
        {
            protected override void OnAddSteps()
            {
                // The order of adding sets the order that Next and Back walk through.
                AddStep(new StepOne());
                AddStep(new StepTwo());
                AddStep(new StepThree());
            }

            protected override void OnWizardClosed()
            {
                DataContext.Log.Add("closed");
            }
        }

        [Fact]
        public void NextAndBackWalkTheStepsInOrderAndFinishClosesCurrentStepThenWizard()
        {
            var wizard = new Wizard();
            // Begin activates the first step and logs "1+".
            wizard.Begin();
            wizard.Next();
            // Back deactivates step two and activates step one again.
            wizard.Back();
            wizard.Next();
            wizard.Next();
            // Finish logs the current step's closing before its deactivation, then "closed".
            // CurrentStep remains StepThree.
            wizard.Finish();

            Assert.IsType<StepThree>(wizard.CurrentStep);
            Assert.True(wizard.IsClosed);
            Assert.Equal(new[] { "1+", "1-", "2+", "2-", "1+", "1-", "2+", "2-", "3+", "3 closing", "3-", "closed" }, wizard.DataContext.Log);
        }

        [Fact]
        public void StepKeepsWizardWhenItRefusesNextOrItsButtonIsOff()
        {
            var wizard = new Wizard();
            wizard.Begin();
            wizard.GetStep<StepOne>().RefuseNext = true;
            // Refused, so nothing is logged. Back and Finish are off on StepOne and do nothing
            // either.
            wizard.Next();
            wizard.Back();
            wizard.Finish();
            // With Cancel turned off as well, the log stays at "1+" and the wizard stays open.
            wizard.GetStep<StepOne>().CanCancel = false;
            wizard.Cancel();

            Assert.IsType<StepOne>(wizard.CurrentStep);
            Assert.False(wizard.IsClosed);
            Assert.Equal(new[] { "1+" }, wizard.DataContext.Log);
        }

        [Fact]
        public void StepThatCancelsEndsWizardEvenWhereCancelButtonIsOff()
        {
            var wizard = new Wizard();
            wizard.Begin();
            wizard.GetStep<StepTwo>().CancelOnActivation = true;
            // Moving to step two activates it, and that step cancels the wizard at once.
            wizard.Next();
            // The wizard is already closed, so this changes nothing and CurrentStep stays StepTwo.
            wizard.SetCurrentStep(wizard.GetStep<StepThree>());

            Assert.IsType<StepTwo>(wizard.CurrentStep);
            Assert.True(wizard.IsClosed);
            Assert.Equal(new[] { "1+", "1-", "2+", "2 closing", "2-", "closed" }, wizard.DataContext.Log);
        }
    }
}
