using System;
namespace Microsoft.WindowsAPICodePack.Dialogs
{
	/// <summary>
	/// Base class that serves as a parent of all the dialog controls
	/// </summary>
	public abstract class DialogControl
	{
		#region Private Fields

		private string name = null;
		/// <summary>
		/// One counter is shared by every control, so each new control takes the next id, starting
		/// at 9.
		/// </summary>
		private static int nextId = 9;

		#endregion

		#region Protected Constructor

		/// <summary>
		/// Protected constructor enforces strict hierarchy within our code base
		/// </summary>
		protected DialogControl()
		{
			// The first control gets 9 and the next gets 10. The control that takes Int32.MaxValue
			// resets the counter, so the following one gets 9 again instead of overflowing to a
			// negative value.
			Id = DialogControl.nextId;

			// support for MaxValue
			if (DialogControl.nextId == Int32.MaxValue)
				DialogControl.nextId = 9; // Init range again
			else
				DialogControl.nextId++;
		}

		/// <summary>
		/// Protected constructor ensures that all controls have valid names
		/// </summary>
		/// <param name="name">Name of the control</param>
		protected DialogControl(string name) : this()
		{
			// The chained constructor has already assigned the Id before the name is set.
			Name = name;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Parent dialog control. In this case, the hosting <see cref="CommonFileDialog"/>
		/// </summary>
		public IDialogControlHost HostingDialog { get; set; }

		/// <summary>
		/// Gets or sets the Name for this control
		/// </summary>
		public string Name
		{
			get
			{
				return this.name;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					throw new ArgumentException(WindowsAPICodePack.Resources.LocalizedMessages.DialogControlNameCannotBeEmpty);
				}

				// A name can be set only once. A second assignment throws even if the value is the
				// same.
				if (!string.IsNullOrEmpty(name))
				{
					throw new InvalidOperationException(WindowsAPICodePack.Resources.LocalizedMessages.DialogControlsCannotBeRenamed);
				}

				name = value;
			}
		}

		/// <summary>
		/// Control Id property
		/// </summary>
		public int Id { get; private set; }

		#endregion

		#region Protected Methods

		/// <summary>
		/// Calls the CheckPropertyChangeAllowed method of the hosting dialog to determine
		/// whether the property change is allowed at this time.
		/// An exception is throw if the operation is not allowed.
		/// </summary>
		/// <param name="propName">The name of the property being changed.</param>
		protected void CheckPropertyChangeAllowed(string propName)
		{
			// With no hosting dialog, nothing is checked and the change always goes ahead.
			if (HostingDialog != null)
				HostingDialog.IsControlPropertyChangeAllowed(propName, this);
		}

		/// <summary>
		/// Calls the ApplyPropertyChange method of the hosting dialog after
		/// property has been successfully changed.
		/// </summary>
		/// <param name="propName">The name of the property being changed.</param>
		protected void ApplyPropertyChange(string propName)
		{
			if (HostingDialog != null)
				HostingDialog.ApplyControlPropertyChange(propName, this);
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Overriding Equals method so that controls are compared
		/// by their ID.
		/// </summary>
		public override bool Equals(object obj)
		{
			DialogControl c = obj as DialogControl;

			// Equality depends only on Id, so two controls with the same name but different ids
			// are not equal.
			return c != null && this.Id == c.Id;
		}

		/// <summary>
		/// Overriding GetHashCode since we are overriding Equals (the implementation
		/// keys off the Name property)
		/// </summary>
		/// <returns>The instance hash code, </returns>
		public override int GetHashCode()
		{
			return this.Name != null ? this.Name.GetHashCode() : this.ToString().GetHashCode();
		}

		#endregion
	}
}
