using System.Collections.Generic;
using System.Windows.Forms;

namespace TelbeRen.ValiFrame.UserInterface
{
	/// <summary>
	/// Generates bindings between ValiFrame instruments and
	/// eg. combo boxes and check boxes
	/// </summary>
	public static class VFBindingFactory
	{
		/// <summary>
		/// Binds a combo box to an enumeration.
		/// 
		/// The order only is determined by the order of the
		/// enumeration members in the given enumeration.
		/// The text is determined by description of the enum values
		/// </summary>
		/// <typeparam name="T">Any enumeration type</typeparam>
		/// <param name="comboBox">The combo box object</param>
		/// <param name="vfEnum">The ValiFrame parameter of enumeration type</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> Bind<T>(
			ComboBox comboBox, Base.VFEnum<T> vfEnum, Base.VFBoolean expertMode = null)
		{
			// The value binding comes first and the access binding second; callers get both so
			// they can unbind them together.
			return new List<VFBinding>()
			{
				BindValue(comboBox, vfEnum),
				BindUserAccess(comboBox, vfEnum, expertMode)
			};
		}

		/// <summary>
		/// Binds the <see cref="ComboBox.SelectedIndex"/> to the value of an enumeration.
		/// 
		/// The order only is determined by the order of the
		/// enumeration members in the given enumeration.
		/// The text is determined by description of the enum values
		/// </summary>
		/// <typeparam name="T">Any enumeration type</typeparam>
		/// <param name="comboBox">The combo box object</param>
		/// <param name="vfEnum">The ValiFrame parameter of enumeration type</param>
		public static VFBinding BindValue<T>(ComboBox comboBox, Base.VFEnum<T> vfEnum)
		{
			// Creates a two-way binding, so the combo box selection can write back to the
			// enumeration parameter.
			return new VFEnumComboBoxBinding<T>(comboBox, vfEnum);
		}
		
		/// <summary>
		/// Binds a combo box to an enumeration hard coded into the Instrument.
		/// 
		/// The Combo box will be synchorinzed with the enumeration binding,
		/// but the UX can not change the value of the Instrument
		/// </summary>
		/// <typeparam name="T">Any enumeration type</typeparam>
		/// <param name="comboBox">The combo box object</param>
		/// <param name="vfEnum">The ValiFrame parameter of enumeration type</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> BindOneWay<T>(
			ComboBox comboBox, Base.VFEnum<T> vfEnum, Base.VFBoolean expertMode = null)
		{
			// Same pairing as the two-way overload, but the value binding only mirrors the
			// parameter into the combo box.
			return new List<VFBinding>()
			{
				BindValueOneWay(comboBox, vfEnum),
				BindUserAccess(comboBox, vfEnum, expertMode)
			};
		}

		/// <summary>
		/// Binds the <see cref="ComboBox.SelectedIndex"/> to the value of an enumeration hard coded into
		/// the Instrument.
		/// 
		/// The Combo box index will be synchorinzed with the enumeration binding,
		/// but the UX can not change the value of the Instrument
		/// </summary>
		/// <typeparam name="T">Any enumeration type</typeparam>
		/// <param name="comboBox">The combo box object</param>
		/// <param name="vfEnum">The ValiFrame parameter of enumeration type</param>
		public static VFBinding BindValueOneWay<T>(ComboBox comboBox, Base.VFEnum<T> vfEnum)
		{
			// The returned binding is one-way: the parameter drives the combo box, and user
			// selection is not written back.
			return new VFEnumComboBoxOneWayBinding<T>(comboBox, vfEnum);
		}
		
		/// <summary>
		/// Binds a bulk of radio buttons to a enumeration.
		/// Each radio button will have its text property set to one of the enumeration
		/// names (or descriptions).
		///
		/// The order only is determined by the order of the
		/// enumeration members in the given enumeration.
		/// The text is determined by description of the enum values
		/// </summary>
		/// <typeparam name="T">Any enumeration type</typeparam>
		/// <param name="radioButtons">The radio buttons to bind; one radio button for each enumeration value</param>
		/// <param name="vfEnum">The ValiFrame parameter of enumeration type</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> Bind<T>(
			IEnumerable<RadioButton> radioButtons,
			Base.VFEnum<T> vfEnum,
			Base.VFBoolean expertMode = null)
		{
			// Texts are applied before any binding is created, so each radio button already shows
			// its enumeration name when its binding first syncs.
			ApplyEnumNamesToRadioButtons(radioButtons, vfEnum);

			List<VFBinding> bindings = new List<VFBinding>();

			// Every radio button gets its own value binding and its own access binding, so the
			// list holds two entries per button, in button order.
			foreach (var radioButton in radioButtons)
			{
				bindings.Add(new VFEnumRadioButtonBinding<T>(vfEnum, radioButton));
				// The access binding is added for hidden surplus buttons too, so it may make them
				// visible again when the parameter's access state changes.
				bindings.Add(BindUserAccess(radioButton, vfEnum, expertMode));
			}

			return bindings;
		}

		/// <summary>
		/// Binds a bulk of radio buttons to a enumeration.
		/// Each radio button will be checked when its enumeration value matches
		/// the enumeration value, or checked if its checked property is written.
		///
		/// The order only is determined by the order of the
		/// enumeration members in the given enumeration.
		/// </summary>
		/// <typeparam name="T">Any enumeration type</typeparam>
		/// <param name="radioButtons">The radio buttons to bind; one radio button for each enumeration value</param>
		/// <param name="vfEnum">The ValiFrame parameter of enumeration type</param>
		public static List<VFBinding> BindValue<T>(
			IEnumerable<RadioButton> radioButtons,
			Base.VFEnum<T> vfEnum)
		{
			// Unlike Bind, no access binding is created here, so the visibility of the buttons is
			// left to the caller.
			ApplyEnumNamesToRadioButtons(radioButtons, vfEnum);

			List<VFBinding> bindings = new List<VFBinding>();

			foreach (var radioButton in radioButtons)
			{
				// One binding per radio button, in the same order as the buttons were enumerated
				// for the texts.
				bindings.Add(new VFEnumRadioButtonBinding<T>(vfEnum, radioButton));
			}

			return bindings;
		}
		
		/// <summary>
		/// Applies the enum value names to the radio buttons
		/// </summary>
		/// <typeparam name="T">Any enumeration type</typeparam>
		/// <param name="radioButtons">The radio buttons to bind; one radio button for each enumeration value</param>
		/// <param name="vfEnum">The ValiFrame parameter of enumeration type</param>
		static void ApplyEnumNamesToRadioButtons<T>(
			IEnumerable<RadioButton> radioButtons,
			Base.VFEnum<T> vfEnum)
		{
			// Only visible enumeration names are used, so the button at position i matches the
			// i-th visible name, not the i-th declared member.
			string[] enumerationText = vfEnum.GetVisibleEnumNames();

			int radioButtonIndex = 0;
			foreach (var radioButton in radioButtons)
			{
				// With more buttons than names, the surplus buttons are hidden; with fewer
				// buttons, the remaining names get no button. For example, 3 names and 5 buttons
				// hide the last 2.
				if (enumerationText.Length > radioButtonIndex)
				{
					radioButton.Text = enumerationText[radioButtonIndex];
				}
				else
				{
					// Hidden buttons keep whatever text they had before.
					radioButton.Visible = false;
				}
				
				// The index counts every button, hidden or not, so it keeps pace with the position
				// in the name array.
				++radioButtonIndex;
			}
		}
		
		/// <summary>
		/// Binds a combo box to a list of strings.
		/// 
		/// The text on the Combo Box will be determined by the values of the VFSelectableList
		/// </summary>
		/// <param name="comboBox">The combo box object</param>
		/// <param name="selectableString">The ValiFrame selectable string</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> Bind(
			ComboBox comboBox, Base.VFSelectableString selectableString, Base.VFBoolean expertMode = null)
		{
			// Returns the value binding followed by the access binding for the same combo box.
			return new List<VFBinding>()
			{
				BindValue(comboBox, selectableString),
				BindUserAccess(comboBox, selectableString, expertMode)
			};
		}

		/// <summary>
		/// Binds the <see cref="ComboBox.Text"/> to the list of text managed in
		/// the <paramref name="selectableString"/>
		/// </summary>
		/// <param name="comboBox">The combo box object</param>
		/// <param name="selectableString">The ValiFrame selectable string</param>
		public static VFBinding BindValue(ComboBox comboBox, Base.VFSelectableString selectableString)
		{
			return new VFSelectableStringComboBoxBinding(comboBox, selectableString);
		}

		/// <summary>
		/// Binds a check box to a ValiFrame boolean parameter.
		/// You may want to use <see cref="BindValue(CheckBox, Base.VFBoolean)"/>
		/// instead, if you do not want the VFBoolean to be visible/controllable.
		/// </summary>
		/// <param name="checkBox">The check box object</param>
		/// <param name="property">The ValiFrame boolean parameter</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> Bind(
			CheckBox checkBox, Base.VFBoolean property, Base.VFBoolean expertMode = null)
		{
			// Returns the value binding followed by the access binding for the same check box.
			return new List<VFBinding>()
			{
				BindValue(checkBox, property),
				BindUserAccess(checkBox, property, expertMode),
			};
		}

		/// <summary>
		/// Binds a check box to a ValiFrame boolean parameter
		/// not handling the user access, which means that the boolean
		/// parameter will be invisible/controllable.
		/// </summary>
		/// <param name="checkBox">The check box object</param>
		/// <param name="property">The ValiFrame boolean parameter</param>
		public static VFBinding BindValue(CheckBox checkBox, Base.VFBoolean property)
		{
			// Without an access binding, the check box stays visible regardless of the parameter's
			// access state.
			return new VFBooleanCheckBoxBinding(checkBox, property);
		}

		/// <summary>
		/// Binds an exclusive or inclusive radio button to a ValiFrame boolean parameter.
		/// </summary>
		/// <param name="radioButton">The radio button object</param>
		/// <param name="property">The ValiFrame boolean parameter</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> Bind(
			RadioButton radioButton, Base.VFBoolean property, Base.VFBoolean expertMode = null)
		{
			// Returns the value binding followed by the access binding for the same radio button.
			return new List<VFBinding>()
			{
				BindValue(radioButton, property),
				BindUserAccess(radioButton, property, expertMode),
			};
		}

		/// <summary>
		/// Binds an exclusive or inclusive radio button to a ValiFrame boolean parameter,
		/// but doe not interact with the user parameter
		/// </summary>
		/// <param name="radioButton">The radio button object</param>
		/// <param name="property">The ValiFrame boolean parameter</param>
		public static VFBinding BindValue(RadioButton radioButton, Base.VFBoolean property)
		{
			return new VFBooleanRadioButtonBinding(radioButton, property);
		}

		/// <summary>
		/// Binds a text box to a ValiFrame string parameter
		/// </summary>
		/// <param name="textBox">The text box object</param>
		/// <param name="property">The ValiFrame string parameter</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> Bind(
			TextBox textBox, Base.VFString property, Base.VFBoolean expertMode = null)
		{
			// Returns the value binding followed by the access binding for the same text box.
			return new List<VFBinding>()
			{
				BindValue(textBox, property),
				BindUserAccess(textBox, property, expertMode)
			};
		}

		/// <summary>
		/// Binds a text box to a ValiFrame string parameter
		/// </summary>
		/// <param name="textBox">The text box object</param>
		/// <param name="property">The ValiFrame string parameter</param>
		public static VFBinding BindValue(TextBox textBox, Base.VFString property)
		{
			return new VFStringTextBoxBinding(textBox, property);
		}

		/// <summary>
		/// Binds a label to a ValiFrame string parameter
		/// </summary>
		/// <param name="label">The label object</param>
		/// <param name="property">The ValiFrame string parameter</param>
		public static VFBinding Bind(Label label, Base.VFString property)
		{
			// A label gets no access binding, and this overload returns a single binding rather
			// than a list.
			return new VFStringLabelBinding(label, property);
		}

		/// <summary>
		/// Binds a text box to a ValiFrame value parameter
		/// Consider using the gui element <see cref="TrackBar"/> instead.
		/// </summary>
		/// <param name="textBox">The text box object</param>
		/// <param name="vfValue">The ValiFrame value parameter</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> Bind(
			TextBox textBox, Base.VFValue vfValue, Base.VFBoolean expertMode = null)
		{
			// Returns the value binding followed by the access binding for the same text box.
			return new List<VFBinding>()
			{
				BindValue(textBox, vfValue),
				BindUserAccess(textBox, vfValue, expertMode)
			};
		}

		/// <summary>
		/// Binds a text box to a ValiFrame value parameter.
		/// Consider using the gui element <see cref="TrackBar"/> instead.
		/// </summary>
		/// <param name="textBox">The text box object</param>
		/// <param name="vfValue">The ValiFrame value parameter</param>
		public static VFBinding BindValue(TextBox textBox, Base.VFValue vfValue)
		{
			return new VFValueTextBoxBinding(textBox, vfValue);
		}

		/// <summary>
		/// Binds a track bar to a ValiFrame value parameter.
		/// </summary>
		/// <param name="trackBar">The track bar object</param>
		/// <param name="vfValue">The ValiFrame value parameter</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> Bind(
			TrackBar trackBar, Base.VFValue vfValue, Base.VFBoolean expertMode = null)
		{			
			// Returns the value binding followed by the access binding for the same track bar.
			return new List<VFBinding>()
			{
				BindValue(trackBar, vfValue),
				BindUserAccess(trackBar, vfValue, expertMode)
			};
		}

		/// <summary>
		/// Binds a track bar to a ValiFrame value parameter.
		/// </summary>
		/// <param name="trackBar">The track bar object</param>
		/// <param name="vfValue">The ValiFrame value parameter</param>
		public static VFBinding BindValue(TrackBar trackBar, Base.VFValue vfValue)
		{			
			// Throws ArgumentException if the parameter's minimum and maximum limits are almost
			// equal.
			return new VFValueTrackBarBinding(trackBar, vfValue);
		}

		/// <summary>
		/// Binds a text box to a ValiFrame integer parameter
		/// Consider using the gui element <see cref="NumericUpDown"/> instead.
		/// </summary>
		/// <param name="textBox">The text box object</param>
		/// <param name="vfInteger">The ValiFrame integer parameter</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> Bind(
			TextBox textBox, Base.VFInteger vfInteger, Base.VFBoolean expertMode = null)
		{
			// Returns the value binding followed by the access binding for the same text box.
			return new List<VFBinding>()
			{
				BindValue(textBox, vfInteger),
				BindUserAccess(textBox, vfInteger, expertMode)
			};
		}
		
		/// <summary>
		/// Binds a text box to a ValiFrame integer parameter.
		/// Consider using the gui element <see cref="NumericUpDown"/> instead.
		/// </summary>
		/// <param name="textBox">The text box object</param>
		/// <param name="vfInteger">The ValiFrame integer parameter</param>
		public static VFBinding BindValue(TextBox textBox, Base.VFInteger vfInteger)
		{
			return new VFIntegerTextBoxBinding(textBox, vfInteger);
		}
		
		/// <summary>
		/// Binds a button to a ValiFrame string parameter, which means
		/// That the button text is auto synchronized, which is useful for
		/// blinking buttons, where two (or more) texts have been written in
		/// the string. Using this class style, you may apply a timer that alternates
		/// text, and all the hard work is automatically done.
		/// </summary>
		/// <param name="button">The button object</param>
		/// <param name="property">The ValiFrame string parameter</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static List<VFBinding> Bind(
			Button button,
			Base.VFString property,
			Base.VFBoolean expertMode = null)
		{
			// Returns the value binding followed by the access binding for the same button.
			return new List<VFBinding>()
			{
				BindValue(button, property),
				BindUserAccess(button, property, expertMode)
			};
		}

		/// <summary>
		/// Binds a button to a ValiFrame string parameter, which means
		/// That the button text is auto synchronized, which is useful for
		/// blinking buttons, where two (or more) texts have been written in
		/// the string. Using this class style, you may apply a timer that alternates
		/// text, and all the hard work is automatically done.
		/// </summary>
		/// <param name="button">The button object</param>
		/// <param name="property">The ValiFrame string parameter</param>
		public static VFBinding BindValue(Button button, Base.VFString property)
		{
			return new VFStringButtonBinding(button, property);
		}

		/// <summary>
		/// Binds the user access functionality of one control to a parameter,
		/// which effectively means, that if the parameter becomes invalid
		/// or unknown, then the control will become unvisible.
		/// </summary>
		/// <param name="control">Control to aapply user access binding to</param>
		/// <param name="property">The ValiFrame parameter</param>
		/// <param name="expertMode">The boolean parameter that denotes 
		///		whether it should be possible to switch into expert mode
		///	</param>
		public static VFBinding BindUserAccess(
			Control control, Base.IVFParameter property, Base.VFBoolean expertMode = null)
		{
			// A null expertMode is passed through unchanged; every Bind overload defaults to it.
			return new VFUserAccessBinding(control, property, expertMode);
		}
	}
}
