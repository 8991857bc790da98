/*
 * Wraps a DriverProfile model so a view can edit it: each property reads from and writes to the
 * model. When a setter gets a different value, it first reports a label key, the new value, the
 * old value and a shared section key to the parent edit view model, then writes the model and
 * raises a change notification. Edit transactions work through IEditableObject: BeginEdit takes a
 * reflection snapshot of the model, CancelEdit writes that snapshot back and refreshes every
 * binding, and EndEdit discards it. Choosing a Car, or changing Make, cascades into other setters,
 * so each dependent change is reported to the parent separately.
 */
namespace Aura.Installation.ViewModels
{
    #region Usings

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Reflection;
    using Aura.Comm.Models;
    using Aura.Core.MVVM;
    using Aura.Core.Models;
    using Aura.Core.Properties;
    using Aura.Installation.Models;
    using FluentValidation;

    #endregion Usings

    /// <summary>
    /// DriverProfileViewModel
    /// </summary>
    public class DriverProfileViewModel : AuraViewModel, IEditableObject
    {
        #region Vars

        /// <summary>
        /// Selected vehicle modification
        /// </summary>
        private Car _modificationViewModel;

        /// <summary>
        /// Property cache for edit mode
        /// </summary>
        private Dictionary<string, object> _cache = null;

        #endregion Vars

        #region Construtor(s)

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">Model</param>
        /// <param name="parent">Parent ViewModel</param>
        public DriverProfileViewModel([NotNull]DriverProfile model, DriverProfileEditViewModel parent)
        {
            // Both arguments are required because every getter reads Model and every setter calls
            // into Parent.
            if (model == null)
            {
                throw new ArgumentNullException("model");
            }
            if (parent == null)
            {
                throw new ArgumentNullException("parent");
            }

            this.Model = model;
            this.Parent = parent;

            // A default DateTime marks the install date as unset, so it is replaced with the
            // current time. This goes through the setter, which needs Parent already assigned. The
            // parent is therefore notified, with old value "0001-01-01".
            if (this.InstallDate == DateTime.MinValue)
            {
                this.InstallDate = DateTime.Now;
            }
        }

        #endregion Construtor(s)

        #region Methods

        /// <summary>
        /// Creates a new instance of a FluentValidation Validator that is set to validate instances of <see cref="DriverProfile"/>
        /// </summary>
        /// <returns>FluentValidation Validator</returns>
        protected override IValidator CreateValidator()
        {
            // Validation rules come from DriverProfileValidator.Instance rather than from a
            // validator built here.
            return DriverProfileValidator.Instance;
        }

        /// <summary>
        /// Places the instance in edit mode and caches all public settable properties
        /// </summary>
        public void BeginEdit()
        {
            // A fresh dictionary is created on each call, so calling BeginEdit twice without
            // EndEdit or CancelEdit replaces the earlier snapshot.
            _cache = new Dictionary<string, object>();
            // DeclaredOnly limits the snapshot to properties declared on the model's runtime type,
            // so inherited properties are neither saved nor restored. Values are kept by
            // reference, so changes made inside a mutable object held by a property are not
            // undone.
            foreach (PropertyInfo info in this.Model.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                // Only properties that can be both read and written are saved, because a value can
                // only be restored if it can be set again later.
                if (info.CanRead && info.CanWrite)
                {
                    _cache.Add(info.Name, info.GetValue(this.Model, null));
                }
            }
        }

        /// <summary>
        /// Ends the edit mode and keeps the current values
        /// </summary>
        public void EndEdit()
        {
            // The current model values are kept as they are. Since nothing changes, no
            // notification is raised.
            _cache = null;
        }

        /// <summary>
        /// Ends the edit mode and reset all properties to the values at the point of <see cref="BeginEdit"/>
        /// </summary>
        public void CancelEdit()
        {
            // With no snapshot, for example when BeginEdit was never called, nothing is restored,
            // but the refresh below still runs.
            if (_cache != null)
            {
                foreach (PropertyInfo info in this.Model.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    // Values are written straight to the model, bypassing this view model's
                    // setters, so the parent receives no change reports for the reverted fields.
                    if (info.CanWrite && _cache.ContainsKey(info.Name))
                    {
                        info.SetValue(this.Model, _cache[info.Name], null);
                    }
                }
                _cache = null;
            }

            // An empty property name signals that all properties changed, so bindings re-read
            // every restored value.
            this.OnPropertyChanged(string.Empty);
        }

        #endregion Methods

        #region Public Properties

        /// <summary>
        /// Gets the Model
        /// </summary>
        public DriverProfile Model { get; private set; }

        /// <summary>
        /// Gets and sets the driver's first name
        /// </summary>
        public string Firstname
        {
            get
            {
                return this.Model.Firstname;
            }
            set
            {
                // Only a real change is reported and stored, so assigning the same string again
                // produces neither a parent report nor a notification.
                if (this.Model.Firstname != value)
                {
                    // The report is sent before the model is written, so the Firstname getter
                    // still returns the old value here. Changing "Ann" to "Anna" passes "Anna" as
                    // the new value and "Ann" as the old one.
                    Parent.NotifyParameterChanged("label.firstname", value, Firstname, "title.vehicleinformation");
                    this.Model.Firstname = value;
                    this.OnPropertyChanged(() => this.Firstname);
                }
            }
        }

        /// <summary>
        /// Gets and sets the driver's last name
        /// </summary>
        public string Lastname
        {
            get
            {
                return this.Model.Lastname;
            }
            set
            {
                if (this.Model.Lastname != value)
                {
                    Parent.NotifyParameterChanged("label.lastname", value, Lastname, "title.vehicleinformation");
                    this.Model.Lastname = value;
                    this.OnPropertyChanged(() => this.Lastname);
                }
            }
        }

        /// <summary>
        /// Gets and sets the driver's phone number
        /// </summary>
        public string Phone
        {
            get
            {
                return this.Model.Phone;
            }
            set
            {
                if (this.Model.Phone != value)
                {
                    Parent.NotifyParameterChanged("label.phone", value, Phone, "title.vehicleinformation");
                    this.Model.Phone = value;
                    this.OnPropertyChanged(() => this.Phone);
                }
            }
        }

        /// <summary>
        /// Gets and sets the driver's e-mail address
        /// </summary>
        public string Email
        {
            get
            {
                return this.Model.Email;
            }
            set
            {
                if (this.Model.Email != value)
                {
                    Parent.NotifyParameterChanged("label.email", value, Email, "title.vehicleinformation");
                    this.Model.Email = value;
                    this.OnPropertyChanged(() => this.Email);
                }
            }
        }

        /// <summary>
        /// Gets and sets the vehicle modification
        /// </summary>
        public string Modification
        {
            get
            {
                return this.Model.Modification;
            }
            set
            {
                if (this.Model.Modification != value)
                {
                    Parent.NotifyParameterChanged("label.modification", value, Modification, "title.vehicleinformation");
                    this.Model.Modification = value;
                    this.OnPropertyChanged(() => this.Modification);
                }
            }
        }

        /// <summary>
        /// Gets and sets the selected vehicle modification
        /// </summary>
        public Core.Models.Car ModificationViewModel
        {
            get
            {
                return _modificationViewModel;
            }
            set
            {
                _modificationViewModel = value;
                // This covers the case where the new car's text equals the current Modification:
                // the Modification setter then raises nothing, so the notification must come from
                // here.
                this.OnPropertyChanged("Modification");

                if (value != null)
                {
                    // Each assignment goes through its property setter, so Power, Year and
                    // Modification are each reported to the parent on their own, and only when
                    // they differ.
                    Power = _modificationViewModel.Powerkw;
                    Year = (int)_modificationViewModel.ModificationFrom;
                    Modification = _modificationViewModel.ToString();
                }
                else
                {
                    // Clearing the selection clears only the modification text; Power and Year
                    // keep their values.
                    Modification = null;
                }
            }
        }

        /// <summary>
        /// Gets and sets the vehicle make
        /// </summary>
        public string Make
        {
            get
            {
                return this.Model.Make;
            }
            set
            {
                if (this.Model.Make != value)
                {
                    Parent.NotifyParameterChanged("label.make", value, Make, "title.vehicleinformation");
                    this.Model.Make = value;
                    this.OnPropertyChanged(() => this.Make);
                    // A new make invalidates the dependent fields. Both are cleared through their
                    // setters after the make has been stored and reported, so each one is reported
                    // only if it was not already null.
                    MakeModel = null;
                    Modification = null;
                }
            }
        }

        /// <summary>
        /// Gets and sets the vehicle model
        /// </summary>
        public string MakeModel
        {
            get
            {
                return this.Model.Model;
            }
            set
            {
                if (this.Model.Model != value)
                {
                    Parent.NotifyParameterChanged("label.model", value, MakeModel, "title.vehicleinformation");
                    this.Model.Model = value;
                    this.OnPropertyChanged(() => this.MakeModel);
                }
            }
        }

        /// <summary>
        /// Kit hole size in millimetres
        /// </summary>
        public decimal HoleSize
        {
            get
            {
                return this.Model.HoleSize;
            }
            set
            {
                if (this.Model.HoleSize != value)
                {
                    // The parent receives decimal values as text formatted with the current
                    // culture, so 12.5 may arrive as "12.5" or "12,5".
                    Parent.NotifyParameterChanged("label.holesizemm", value.ToString(), HoleSize.ToString(), "title.vehicleinformation");

                    this.Model.HoleSize = value;
                    this.OnPropertyChanged(() => this.HoleSize);
                }
            }
        }

        /// <summary>
        /// Gets and sets the vehicle year
        /// </summary>
        public int? Year
        {
            get
            {
                return this.Model.Year;
            }
            set
            {
                // Lifted nullable comparison treats null and null as equal, so clearing an already
                // empty year does nothing, while null versus 5 counts as a change.
                if (this.Model.Year != value)
                {
                    // A null new value is passed as an empty string and a null old value as null.
                    // Going from null to 2015 passes "2015" and null; going from 2015 to null
                    // passes "" and "2015".
                    Parent.NotifyParameterChanged("label.year", value.HasValue ? value.ToString() : string.Empty, Year.HasValue ? Year.ToString() : null, "title.vehicleinformation");

                    this.Model.Year = value;
                    this.OnPropertyChanged(() => this.Year);
                }
            }
        }

        /// <summary>
        /// Gets and sets the vehicle power in kW
        /// </summary>
        public int? Power
        {
            get
            {
                return this.Model.Power;
            }
            set
            {
                if (this.Model.Power != value)
                {
                    // Nullable values follow the same convention as Year: a null new value becomes
                    // an empty string and a null old value stays null.
                    Parent.NotifyParameterChanged("label.powerkw", value.HasValue ? value.ToString() : string.Empty, Power.HasValue ? Power.ToString() : null, "title.vehicleinformation");
                    this.Model.Power = value;
                    this.OnPropertyChanged(() => this.Power);
                }
            }
        }

        /// <summary>
        /// Max length for the vehicle identification number based on the functional version.
        /// </summary>
        public int MaxVehicleNumberLength
        {
            get
            {
                // The limit is re-evaluated on every read from the ECU service and raises no
                // change notification, so a binding only picks up a new limit when it reads the
                // property again.
                if (EcuControlService.IsFunctionVersionLower())
                {
                    return 8;
                }

                return 10;
            }
        }

        /// <summary>
        /// Gets and sets the vehicle number
        /// </summary>
        public string VehicleNumber
        {
            get
            {
                return this.Model.VehicleNumber;
            }
            set
            {
                if (this.Model.VehicleNumber != value)
                {
                    Parent.NotifyParameterChanged("label.vehiclenumber", value, VehicleNumber, "title.vehicleinformation");
                    this.Model.VehicleNumber = value;
                    this.OnPropertyChanged(() => this.VehicleNumber);
                }
            }
        }

        /// <summary>
        /// Gets and sets the comment
        /// </summary>
        public string Comment
        {
            get
            {
                return this.Model.Comment;
            }
            set
            {
                if (this.Model.Comment != value)
                {
                    Parent.NotifyParameterChanged("label.comment", value, Comment, "title.vehicleinformation");
                    this.Model.Comment = value;
                    this.OnPropertyChanged(() => this.Comment);
                }
            }
        }

        /// <summary>
        /// Gets and sets the vehicle mileage
        /// </summary>
        public uint Mileage
        {
            get
            {
                return this.Model.Mileage;
            }
            set
            {
                if (this.Model.Mileage != value)
                {
                    // Mileage is an unsigned integer, so its text is always a plain digit string
                    // without a sign.
                    Parent.NotifyParameterChanged("label.mileage", value.ToString(), Mileage.ToString(), "title.vehicleinformation");

                    this.Model.Mileage = value;
                    this.OnPropertyChanged(() => this.Mileage);
                }
            }
        }

        /// <summary>
        /// Gets and sets the installation date
        /// </summary>
        public DateTime InstallDate
        {
            get
            {
                return this.Model.InstallDate;
            }
            set
            {
                if (this.Model.InstallDate != value)
                {
                    // The equality check compares full DateTime values, including the time of day,
                    // but the report uses only the yyyy-MM-dd date. A time-only change is
                    // therefore reported with identical old and new strings.
                    Parent.NotifyParameterChanged("label.installationdate", value.ToString("yyyy-MM-dd"), InstallDate.ToString("yyyy-MM-dd"), "title.vehicleinformation");

                    this.Model.InstallDate = value;
                    this.OnPropertyChanged(() => this.InstallDate);
                }
            }
        }

        /// <summary>
        /// Gets the Parent ViewModel
        /// </summary>
        public DriverProfileEditViewModel Parent { get; private set; }

        /// <summary>
        /// Gets the Date of the file edit
        /// </summary>
        public DateTime DateEdit
        {
            get
            {
                return this.Model.DateEdit;
            }
        }

        #endregion Public Properties
    }
}
