/*
 * Checks that the five gauge level thresholds of the sensors step form a strictly ordered
 * sequence. When IsReverse is false the levels must fall from Level1 down to Level5, and when it
 * is true they must rise, so Level5 is the highest. Each broken pair gives a localized message
 * built from resource strings. One shared instance is handed out through Instance.
 */
using FluentValidation;
using Aura.Installation.Resources;
using Aura.Installation.ViewModels.Steps;

namespace Aura.Installation.Models
{
    internal class SensorsViewModelValidator : AbstractValidator<SensorsStepViewModel>
    {
        private static SensorsViewModelValidator _instance;

        public static SensorsViewModelValidator Instance
        {
            get
            {
                // The instance is built on the first read and reused after that. The constructor
                // is public, so other instances can still be created.
                return _instance ?? (_instance = new SensorsViewModelValidator());
            }
        }

        /// <summary>
        /// Only neighbouring levels are compared, and strict ordering of all five follows from
        /// that. For example, with IsReverse false, 50, 40, 30, 20, 10 passes. Setting Level3 to 40
        /// as well fails the Level2 &gt; Level3 rule, because GreaterThan rejects equal values.
        /// </summary>
        public SensorsViewModelValidator () 
        {
            //Level 4 > Level5
            RuleFor(t => t.Level4).GreaterThan(t => t.Level5).When(x => !x.IsReverse).WithMessage(string.Format("{0} {1} {2}", Strings.LevelGauge4, Strings.GreaterThan, Strings.LevelGauge5));

            //Level 3 > Level4
            RuleFor(t => t.Level3).GreaterThan(t => t.Level4).When(x => !x.IsReverse).WithMessage(string.Format("{0} {1} {2}", Strings.LevelGauge3, Strings.GreaterThan, Strings.LevelGauge4));

            //Level 2 > Level3
            RuleFor(t => t.Level2).GreaterThan(t => t.Level3).When(x => !x.IsReverse).WithMessage(string.Format("{0} {1} {2}", Strings.LevelGauge2, Strings.GreaterThan, Strings.LevelGauge3));

            //Level 1 > Level 2
            RuleFor(t => t.Level1).GreaterThan(t => t.Level2).When(x => !x.IsReverse).WithMessage(string.Format("{0} {1} {2}", Strings.LevelGauge1, Strings.GreaterThan, Strings.LevelGauge2));

            //Level 2 > Level 1
            RuleFor(t => t.Level2).GreaterThan(t => t.Level1).When(x => x.IsReverse).WithMessage(string.Format("{0} {1} {2}", Strings.LevelGauge2, Strings.GreaterThan, Strings.LevelGauge1));

            //Level 3 > Level 2
            RuleFor(t => t.Level3).GreaterThan(t => t.Level2).When(x => x.IsReverse).WithMessage(string.Format("{0} {1} {2}", Strings.LevelGauge3, Strings.GreaterThan, Strings.LevelGauge2));

            //Level 4 > Level 3
            RuleFor(t => t.Level4).GreaterThan(t => t.Level3).When(x => x.IsReverse).WithMessage(string.Format("{0} {1} {2}", Strings.LevelGauge4, Strings.GreaterThan, Strings.LevelGauge3));

            //Level 5 > Level 4
            RuleFor(t => t.Level5).GreaterThan(t => t.Level4).When(x => x.IsReverse).WithMessage(string.Format("{0} {1} {2}", Strings.LevelGauge5, Strings.GreaterThan, Strings.LevelGauge4));
        }      
    }
}
