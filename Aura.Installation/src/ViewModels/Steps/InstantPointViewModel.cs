/*
 * Holds a point's X and Y coordinates for binding and raises their change notifications on the
 * application's dispatcher thread, so callers on any thread can set them. SetCurrentPoint updates
 * both through the setters, and Invalidate re-announces both without changing them.
 */
namespace Aura.Installation.ViewModels.Steps
{
    using System;
    using System.Windows;

    using Aura.Core.MVVM;

    public class InstantPointViewModel : AuraViewModel
    {
        private double _x;
        private double _y;

        public InstantPointViewModel()
        {
        }

        public double X
        {
            get { return _x; }

            set
            {
                // Only a changed value notifies, so assigning 3.0 over 3.0 does nothing, while NaN
                // always notifies because NaN != NaN is true.
                if (_x != value)
                {
                    _x = value;
                    // Invoke blocks the calling thread until the notification has run on the
                    // dispatcher thread.
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                              {
                                                                  OnPropertyChanged(() => X);
                                                              }));
                }
            }
        }

        public double Y
        {
            get { return _y; }

            set
            {
                if (_y != value)
                {
                    _y = value;
                    Application.Current.Dispatcher.Invoke(new Action(() =>
                                                              {
                                                                  OnPropertyChanged(() => Y);
                                                              }));
                }
            }
        }

        /// <summary>
        /// Notifies for both coordinates even when neither changed, prompting bound views to
        /// re-read them.
        /// </summary>
        public void Invalidate()
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
                                                      {
                                                          OnPropertyChanged(() => X);
                                                          OnPropertyChanged(() => Y);
                                                      }));
        }

        /// <summary>
        /// X is assigned before Y, so each changed coordinate sends its own notification and a
        /// listener can see the new X alongside the old Y.
        /// </summary>
        public void SetCurrentPoint(double x, double y)
        {
            X = x;
            Y = y;
        }
    }
}
