/*
 * Wraps a HelpDeskDataPanelControl as a form control built from an XML node. InternalInit creates
 * the inner panel and runs the base setup. It then reads optional child elements through data
 * bindings, applies their current values and subscribes to their Change events, so later binding
 * changes are pushed into the panel. ChatStile is read once and not subscribed. The panel's
 * Refreshed event runs the RefreshCommands sequence and then clears IsRefreshing on the main
 * thread. GetProperty and SetProperty expose the colours, EmptyText and the clicked item id by
 * name, and hand any other name to the base class.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System.Xml;
using System.Timers;
using System.Windows.Forms;

using WorkflowForms.DataBindings;
using WorkflowForms.Exceptions;
using Common;

namespace WorkflowForms.Controls
{
	internal class HelpDeskDataPanel : WindowsControl
	{
		#region Constants

		/// <summary>
		/// These names serve both as child element names looked up in the XML node and as property
		/// names matched case-insensitively in GetProperty and SetProperty and raised through
		/// OnPropertyChange. ClickedItemId is used only as a property name.
		/// </summary>
		private const string VALUE_LIST = "ValueList";
		private const string CLICKED_ITEM_ID = "ClickedItemId";
		private const string ITEM_BACK_COLOR = "ItemBackColor";
		private const string ITEM_BORDER_COLOR = "ItemBorderColor";
		private const string ITEM_TIME_COLOR = "ItemTimeColor";
		private const string CHAT_STYLE = "ChatStile";
		private const string EMPTY_TEXT = "EmptyText";
		private const string REFRESH_COMMANDS = "RefreshCommands";

		#endregion Constants

		#region Fields

		protected IDataBinding valueListDataBinding;
		protected IDataBinding itemBackColorDataBinding;
		protected IDataBinding itemBorderColorDataBinding;
		protected IDataBinding itemTimeColorDataBinding;
		protected IDataBinding chatStyleDataBinding;
		protected IDataBinding emptyTextDataBinding;
		/// <summary>
		/// Parsed from the RefreshCommands element and run each time the panel raises Refreshed.
		/// </summary>
		private CommandSequence commandSequence;
		private System.Windows.Forms.HelpDeskDataPanelControl dataPanel;

		protected override System.Windows.Forms.Control Control
		{
			get { return this.dataPanel; }
		}

		#endregion Fields

		#region Methods

		public HelpDeskDataPanel(IWorkflowForm form, XmlNode node) : base(form, node)
		{
		}

		/// <summary>
		/// Each optional element is handled in its own block. Any exception inside a block is
		/// wrapped in InvalidXmlException together with the element's indented XML, which stops
		/// initialisation. Handlers are attached and the panel is added to the parent only after
		/// all bindings succeed.
		/// </summary>
		protected override void InternalInit(XmlNode node, IWorkflowForm form, IControl parentControl, System.Windows.Forms.Control parentWindowsControl)
		{
			// Created before base.InternalInit, so the Control property is not null while the base
			// setup and LoadProperties run.
			this.dataPanel = new System.Windows.Forms.HelpDeskDataPanelControl();

			base.InternalInit(node, form, parentControl, parentWindowsControl);
			// 
			// dataPanel
			//
			base.LoadProperties(form, node, this.Control);
			//
			// ChatStile

			if (node[CHAT_STYLE] != null)
			{
				try
				{
					// Read a single time with no Change subscription, so later changes to this
					// binding do not reach the panel.
					this.chatStyleDataBinding = DataBindings.DataBinding.Create(this, node[CHAT_STYLE], form);
					this.dataPanel.ChatStyle = this.chatStyleDataBinding.GetBoolValue();
				}
				catch (Exception exc)
				{
					throw new InvalidXmlException(string.Format(StringManager.GetLogString("field_init_error"), CHAT_STYLE, this.name, this.GetType().Name) + Environment.NewLine + Logger.IndentXml(node[CHAT_STYLE].OuterXml), exc);
				}
			}
			//
			// ItemBackColor

			if (node[ITEM_BACK_COLOR] != null)
			{
				try
				{
					this.itemBackColorDataBinding = DataBindings.DataBinding.Create(this, node[ITEM_BACK_COLOR], form);
					// The binding's value may be null and is passed to form.GetColor as it is. The
					// same pattern is used for the border and time colours below.
					this.dataPanel.ItemBackColor = form.GetColor(this.itemBackColorDataBinding.GetNullableStringValue());
					this.itemBackColorDataBinding.Change += new EventHandler(this.ItemBackColorDataBindingChange);
				}
				catch (Exception exc)
				{
					throw new InvalidXmlException(string.Format(StringManager.GetLogString("field_init_error"), ITEM_BACK_COLOR, this.name, this.GetType().Name) + Environment.NewLine + Logger.IndentXml(node[ITEM_BACK_COLOR].OuterXml), exc);
				}
			}
			//
			// ItemBorderColor

			if (node[ITEM_BORDER_COLOR] != null)
			{
				try
				{
					this.itemBorderColorDataBinding = DataBindings.DataBinding.Create(this, node[ITEM_BORDER_COLOR], form);
					this.dataPanel.ItemBorderColor = form.GetColor(this.itemBorderColorDataBinding.GetNullableStringValue());
					this.itemBorderColorDataBinding.Change += new EventHandler(this.ItemBorderColorDataBindingChange);
				}
				catch (Exception exc)
				{
					throw new InvalidXmlException(string.Format(StringManager.GetLogString("field_init_error"), ITEM_BORDER_COLOR, this.name, this.GetType().Name) + Environment.NewLine + Logger.IndentXml(node[ITEM_BORDER_COLOR].OuterXml), exc);
				}
			}
			//
			// ItemTimeColor

			if (node[ITEM_TIME_COLOR] != null)
			{
				try
				{
					this.itemTimeColorDataBinding = DataBindings.DataBinding.Create(this, node[ITEM_TIME_COLOR], form);
					this.dataPanel.ItemTimeColor = form.GetColor(this.itemTimeColorDataBinding.GetNullableStringValue());
					this.itemTimeColorDataBinding.Change += new EventHandler(this.ItemTimeColorDataBindingChange);
				}
				catch (Exception exc)
				{
					throw new InvalidXmlException(string.Format(StringManager.GetLogString("field_init_error"), ITEM_TIME_COLOR, this.name, this.GetType().Name) + Environment.NewLine + Logger.IndentXml(node[ITEM_TIME_COLOR].OuterXml), exc);
				}
			}
			//
			// EmptyText

			if (node[EMPTY_TEXT] != null)
			{
				try
				{
					this.emptyTextDataBinding = DataBindings.DataBinding.Create(this, node[EMPTY_TEXT], form);
					// The panel's current EmptyText is passed as the argument to GetStringValue,
					// and the same call is repeated whenever the binding changes.
					this.dataPanel.EmptyText = this.emptyTextDataBinding.GetStringValue(this.dataPanel.EmptyText);
					this.emptyTextDataBinding.Change += new EventHandler(this.EmptyTextDataBindingChange);
				}
				catch (Exception exc)
				{
					throw new InvalidXmlException(string.Format(StringManager.GetLogString("field_init_error"), EMPTY_TEXT, this.name, this.GetType().Name) + Environment.NewLine + Logger.IndentXml(node[EMPTY_TEXT].OuterXml), exc);
				}
			}
			//
			// ValueList

			if (node[VALUE_LIST] != null)
			{
				try
				{
					this.valueListDataBinding = DataBinding.Create(this, node[VALUE_LIST], form);
					// The matrix is cast to a jagged object array. If it has any other array
					// shape, the cast throws and the error is reported as invalid XML for
					// ValueList.
					this.dataPanel.FillDataItems((object[][])this.valueListDataBinding.GetMatrixValue());
					this.valueListDataBinding.Change += new EventHandler(this.ValueListDataBindingChange);
				}
				catch (Exception e)
				{
					throw new InvalidXmlException(string.Format(StringManager.GetLogString("field_init_error"), VALUE_LIST, this.name, this.GetType().Name) + Environment.NewLine + Logger.IndentXml(node[VALUE_LIST].OuterXml), e);
				}
			}
			//
			// RefreshCommands
			this.commandSequence = XmlParser.GetCommands(this, form, node, REFRESH_COMMANDS, true, null);

			// Subscribed after the bindings are set up, so filling the initial items does not
			// trigger these handlers.
			this.dataPanel.ClickedItemIdChanged += this.DataPanelClickedItemIdChanged;
			this.dataPanel.Refreshed += this.DataPanelRefreshed;

			// Added to the parent last, so the panel only appears after it is fully configured.
			parentWindowsControl.Controls.Add(this.dataPanel);
		}

		/// <summary>
		/// This is an async void event handler. ContinueWith runs whether the commands succeed or
		/// fail, so IsRefreshing is always reset. The reset is marshalled to the main thread
		/// because the continuation may run on a pool thread.
		/// </summary>
		private async void DataPanelRefreshed(object sender, EventArgs e)
		{
			await CommandSequence.TryExecute(this.commandSequence, this.form, string.Format(StringManager.GetLogString("construction_commands_execute_error"), this.GetType().Name))
					.ContinueWith((t) =>
					{
						Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
						{
							this.dataPanel.IsRefreshing = false;
						});
					});
		}

		/// <summary>
		/// Copies the binding's new text into the panel. On failure the error is logged instead of
		/// thrown, and OnPropertyChange is skipped because the exception happens before it.
		/// </summary>
		private void EmptyTextDataBindingChange(object sender, EventArgs args)
		{
			try
			{
				this.dataPanel.EmptyText = this.emptyTextDataBinding.GetStringValue(this.dataPanel.EmptyText);

				this.OnPropertyChange(EMPTY_TEXT);
			}
			catch (Exception exc)
			{
				// The log message reads the binding's string value again, so the failing value
				// appears in the entry.
				Logger.Write(new LogEntry
				{
					Message = string.Format(StringManager.GetLogString("object_field_set_error"),
							 this.emptyTextDataBinding.GetStringValue(), EMPTY_TEXT, this.name, this.GetType().Name, exc.ToPrettyString()),
					Severity = EventLogEntryType.Error,
					Form = this.Form
				});
			}
		}

		/// <summary>
		/// Converts the binding's new colour name with form.GetColor and applies it. A failure is
		/// logged and no property change is raised.
		/// </summary>
		private void ItemTimeColorDataBindingChange(object sender, EventArgs args)
		{
			try
			{
				this.dataPanel.ItemTimeColor = this.form.GetColor(this.itemTimeColorDataBinding.GetNullableStringValue());

				this.OnPropertyChange(ITEM_TIME_COLOR);
			}
			catch (Exception exc)
			{
				Logger.Write(new LogEntry
				{
					Message = string.Format(StringManager.GetLogString("object_field_set_error"),
							 this.itemTimeColorDataBinding.GetStringValue(), ITEM_TIME_COLOR, this.name, this.GetType().Name, exc.ToPrettyString()),
					Severity = EventLogEntryType.Error,
					Form = this.Form
				});
			}
		}

		/// <summary>
		/// Same flow as the time colour handler, applied to the item border colour.
		/// </summary>
		private void ItemBorderColorDataBindingChange(object sender, EventArgs args)
		{
			try
			{
				this.dataPanel.ItemBorderColor = this.form.GetColor(this.itemBorderColorDataBinding.GetNullableStringValue());

				this.OnPropertyChange(ITEM_BORDER_COLOR);
			}
			catch (Exception exc)
			{
				Logger.Write(new LogEntry
				{
					Message = string.Format(StringManager.GetLogString("object_field_set_error"),
							 this.itemBorderColorDataBinding.GetStringValue(), ITEM_BORDER_COLOR, this.name, this.GetType().Name, exc.ToPrettyString()),
					Severity = EventLogEntryType.Error,
					Form = this.Form
				});
			}
		}

		/// <summary>
		/// Same flow as the time colour handler, applied to the item background colour.
		/// </summary>
		private void ItemBackColorDataBindingChange(object sender, EventArgs args)
		{
			try
			{
				this.dataPanel.ItemBackColor = this.form.GetColor(this.itemBackColorDataBinding.GetNullableStringValue());

				this.OnPropertyChange(ITEM_BACK_COLOR);
			}
			catch (Exception exc)
			{
				Logger.Write(new LogEntry
				{
					Message = string.Format(StringManager.GetLogString("object_field_set_error"),
							 this.itemBackColorDataBinding.GetStringValue(), ITEM_BACK_COLOR, this.name, this.GetType().Name, exc.ToPrettyString()),
					Severity = EventLogEntryType.Error,
					Form = this.Form
				});
			}
		}

		/// <summary>
		/// Relays the panel's click as a ClickedItemId property change, so listeners can read the
		/// new id through GetProperty.
		/// </summary>
		private void DataPanelClickedItemIdChanged(object sender, EventArgs e)
		{
			this.OnPropertyChange(CLICKED_ITEM_ID);
		}

		/// <summary>
		/// Replaces the panel's whole item list from the new matrix on every change. If the cast or
		/// the fill fails, the error is logged and the VALUE_LIST change is not raised.
		/// </summary>
		private void ValueListDataBindingChange(object sender, EventArgs args)
		{
			try
			{
				this.dataPanel.FillDataItems((object[][])this.valueListDataBinding.GetMatrixValue());

				this.OnPropertyChange(VALUE_LIST);
			}
			catch (Exception exc)
			{
				Logger.Write(new LogEntry
				{
					Message = string.Format(StringManager.GetLogString("object_field_set_error"),
							 this.valueListDataBinding.GetStringValue(), VALUE_LIST, this.name, this.GetType().Name, exc.ToPrettyString()),
					Severity = EventLogEntryType.Error,
					Form = this.Form
				});
			}
		}

		/// <summary>
		/// Names are matched case-insensitively. Colours are turned back into names with
		/// Form.GetColorName, while ClickedItemId and EmptyText come straight from the panel.
		/// ValueList and any other name are handled by the base class.
		/// </summary>
		public override object GetProperty(string propertyName,
								  Dictionary<string, object> parameters)
		{
			if (propertyName.Equals(CLICKED_ITEM_ID, StringComparison.OrdinalIgnoreCase))
			{
				return this.dataPanel.ClickedItemId;
			}
			else if (propertyName.Equals(ITEM_BACK_COLOR, StringComparison.OrdinalIgnoreCase))
			{
				return this.Form.GetColorName(this.dataPanel.ItemBackColor);
			}
			else if (propertyName.Equals(ITEM_BORDER_COLOR, StringComparison.OrdinalIgnoreCase))
			{
				return this.Form.GetColorName(this.dataPanel.ItemBorderColor);
			}
			else if (propertyName.Equals(ITEM_TIME_COLOR, StringComparison.OrdinalIgnoreCase))
			{
				return this.Form.GetColorName(this.dataPanel.ItemTimeColor);
			}
			else if (propertyName.Equals(EMPTY_TEXT, StringComparison.OrdinalIgnoreCase))
			{
				return this.dataPanel.EmptyText;
			}
			else
			{
				return base.GetProperty(propertyName, parameters);
			}
		}

		/// <summary>
		/// Each handled name requires a "Value" parameter, which CheckPropertyParameter verifies
		/// before the value is read. A value set here is not written back to the binding, so a
		/// later Change from that binding overwrites it. ClickedItemId is not handled here, so it
		/// goes to the base class.
		/// </summary>
		public override void SetProperty(string propertyName,
								Dictionary<string, object> parameters)
		{
			if (propertyName.Equals(ITEM_BACK_COLOR, StringComparison.OrdinalIgnoreCase))
			{
				this.CheckPropertyParameter(propertyName, "Value", parameters);

				this.dataPanel.ItemBackColor = this.form.GetColor(ValueConverter.GetStringValue(parameters["Value"]));

				this.OnPropertyChange(ITEM_BACK_COLOR);
			}
			else if (propertyName.Equals(ITEM_BORDER_COLOR, StringComparison.OrdinalIgnoreCase))
			{
				this.CheckPropertyParameter(propertyName, "Value", parameters);

				this.dataPanel.ItemBorderColor = this.form.GetColor(ValueConverter.GetStringValue(parameters["Value"]));

				this.OnPropertyChange(ITEM_BORDER_COLOR);
			}
			else if (propertyName.Equals(ITEM_TIME_COLOR, StringComparison.OrdinalIgnoreCase))
			{
				this.CheckPropertyParameter(propertyName, "Value", parameters);

				this.dataPanel.ItemTimeColor = this.form.GetColor(ValueConverter.GetStringValue(parameters["Value"]));

				this.OnPropertyChange(ITEM_TIME_COLOR);
			}
			else if (propertyName.Equals(EMPTY_TEXT, StringComparison.OrdinalIgnoreCase))
			{
				this.CheckPropertyParameter(propertyName, "Value", parameters);

				this.dataPanel.EmptyText = ValueConverter.GetStringValue(parameters["Value"]);

				this.OnPropertyChange(EMPTY_TEXT);
			}
			else
			{
				base.SetProperty(propertyName, parameters);
			}
		}

		/// <summary>
		/// The getter delegates to GetInternalValue. The setter discards the assigned value and
		/// calls UpdateValue, which has an empty body in this class.
		/// </summary>
		public override object Value
		{
			get { return GetInternalValue(); }
			set { this.UpdateValue(); }
		}

		protected override void UpdateValue()
		{
		}

		#endregion Methods
	}
}
