/*
 * Builds a form page from an XML description and keeps named registries of its colours, fonts,
 * parameters, data connections, commands, context menus, controls, conditions and checks, which
 * other objects reach through the Try/Get lookup methods. The constructor runs the nested
 * initializer's BasicInitialize for appearance, input parameters, locale and form attributes. Show
 * then calls LoadSettings to create and initialize the remaining objects, pushes the page, and
 * OnShown loads data connections in the configured LoadMode before raising BeforeShown and Loaded.
 * While initialization is still running, a lookup by name can create and initialize an object from
 * the XML on demand, so the XML order does not limit dependencies. Closing goes through
 * FormClosingHandler and FormClosedHandler, and DeinitializeComponents resets the shared state so
 * a later Show builds the objects again.
 */
namespace WorkflowForms
{
    using FormObjects;
    using FormObjects.Animation.Aliases;
    using FormObjects.Tools;
    using FormObjects.Transparent;
    using Rg.Plugins.Popup.Pages;
    using Rg.Plugins.Popup.Services;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Xml;
    using WorkflowForms.ContextMenus.Abstract;
    using WorkflowForms.ContextMenus.Items.Abstract;
    using WorkflowForms.Controls;
    using WorkflowForms.Exceptions;
    using WorkflowForms.Validation;
    using WorkflowForms.Conditions;
    using WorkflowForms.ContextMenus;
    using WorkflowForms.Commands;
    using WorkflowForms.DataConnections;
    using WorkflowForms.DataBindings;
    using WorkflowForms.Mobile;
    using WorkflowForms.Initializers;
    using WorkflowForms.WorkflowServer;
    using global::Common;
    using Xamarin.Forms;
    using FormObjects.WorkflowEngineClientFiles.RequestFiles;
    using WorkflowForms.DataLoader;

    public class WorkflowForm : Form, IWorkflowForm, IPropertied, IInitializableEntity, IDependable
    {
        /// <summary>
        /// Vertical gap kept between stacked controls: HideControls subtracts it when an
        /// overlapping sibling limits how far the controls below may move up, and ShowControls adds
        /// it to every downward push.
        /// </summary>
        private const int CONTROL_MARGIN = 5;
        /// <summary>
        /// The names below are the property keys accepted by SetProperty and GetProperty.
        /// SetProperty compares them with exact case, except Title, IssueAddButton, IssueListButton
        /// and FormChanged, which it matches ignoring case; GetProperty's switch always needs the
        /// exact case.
        /// </summary>
        private const string ENABLE_WAITING_ANIMATION_PROPERTY = "EnableWaitingAnimation";
        private const string VALIDATION_TYPE_PROPERTY = "ValidationType";
        /// <summary>
        /// Key under which every single-valued property call passes its value in the parameters
        /// dictionary; GetChecking also reads an optional group name from this same key.
        /// </summary>
        private const string VALUE_PARAMETER = "Value";
        private const string DATE_TIME_NOW_PROPERTY = "DateTimeNow";
        private const string REFRESH_DATE_TIME_NOW_PROPERTY = "RefreshDateTimeNow";
        private const string CHANGED_OBJECTS_PROPERTY = "ChangedObjects";
        private const string CHECKING_FIRED_PROPERTY = "CheckingFired";
        private const string LOAD_MODE = "LoadMode";
        private const string AUTO_SCROLL_ELEMENT = "AutoScroll";
        private const string BACK_COLOR_ELEMENT = "BackColor";
        private const string FONT_STYLE_ELEMENT = "FontStyle";
        private const string FORE_COLOR_ELEMENT = "ForeColor";
        private const string HEIGHT_ELEMENT = "Height";
        private const string LEFT_ELEMENT = "Left";
        private const string TOP_ELEMENT = "Top";
        private const string WIDTH_ELEMENT = "Width";
        private const string DIAG_MESSAGE_ELEMENT = "DiagMessage";
        private const string OPACITY_ELEMENT = "Opacity";
        private const string STATUS_BAR_ELEMENT = "StatusBar";
        private const string TOTAL_HEIGHT_ELEMENT = "TotalHeight";
        private const string TOTAL_WIDTH_ELEMENT = "TotalWidth";
        private const string TITLE_ELEMENT = "Title";
        private const string NAME_ELEMENT = "Name";
        private const string HELP_DESK_ISSUE_ADD_PROPERTY = "IssueAddButton";
        private const string HELP_DESK_ISSUE_LIST_PROPERTY = "IssueListButton";
        private const string HELP_DESK_ISSUE_COUNT_PROPERTY = "IssueCount";
        /// <summary>
        /// Kept next to IS_BUSY_PROPERTY: both names set and read the same IsBusy state, but each
        /// one raises its own change notification, so a binding sees only the name that was used.
        /// </summary>
        [Obsolete("Сохранено для обратной совместимости 09.12.22")]
        private const string IS_BISY_PROPERTY = "IsBisy";
        private const string IS_BUSY_PROPERTY = "IsBusy";
        /// <summary>
        /// XML paths of the help-desk forms opened by the two status-bar buttons through ShowForm,
        /// which passes them through GetPath before loading.
        /// </summary>
        private const string helpDeskAddForm = "resource://HelpDesk/XML/HelpDeskTaskAdd.xml";
        private const string helpDeskMainForm = "resource://HelpDesk/XML/HelpDeskTask.xml";

        /// <summary>
        /// Chosen in InitForm from the ValidationType attribute; its enum name is also passed to
        /// ToolTip by the validation overload of AddControlToolTip.
        /// </summary>
        private ValidationType validationType;
        protected WorkflowFormsApp application;
        /// <summary>
        /// Never null after construction: a form created without a parent points to itself, so
        /// LoadWithLoadMode can always report errors through it.
        /// </summary>
        private IWorkflowForm parentForm;
        /// <summary>
        /// Full directory of the form's XML with a trailing separator, or an empty string when the
        /// given path has no separator; GetPath(string) prefixes relative names with it.
        /// </summary>
        protected string path;
        protected StatusBar statusBar;
        /// <summary>
        /// Form-wide count of fired checks, kept by UpdateFiredCheckingCount, reset by
        /// ResetBaseState, and read through the CheckingFired property.
        /// </summary>
        private int firedCheckingCount;
        private LocalizedTextManager textManager;
        /// <summary>
        /// Filled by LoadFonts during BasicInitialize and set to null by Deinitialize; TryGetFont,
        /// GetFontName and CollectDiagnostics read it.
        /// </summary>
        protected Dictionary<string, FontStyle> fonts;
        /// <summary>
        /// Holds the named colours from the XML plus any hex strings that TryGetColor has parsed
        /// and cached under their own text.
        /// </summary>
        protected Dictionary<string, Xamarin.Forms.Color> colors;
        protected List<Appropriation> appropriations;
        protected List<Formatting> formattings;
        private List<Execution> executions;
        protected List<Checking> checkings;
        /// <summary>
        /// Path exactly as passed to the constructor, before trimming; the initializer opens it
        /// through Includer and LoadTextManager builds the localized texts from it.
        /// </summary>
        private readonly string xmlPath;
        private readonly Dictionary<string, object> inputParameters;
        /// <summary>
        /// Passed to every FontStyle built by LoadFonts and to the help-desk forms opened from the
        /// status bar.
        /// </summary>
        private readonly float scaleFactor;
        private readonly bool showWithoutFocus;
        /// <summary>
        /// True while any tracked control reports unsaved changes or FormChanged was set true;
        /// changed only through SetChanged, which raises FormChanged on a real transition.
        /// </summary>
        protected bool isChanged;
        private bool initialized;
        /// <summary>
        /// CloseForm sets isClosing and closeByParent just before calling Close, and
        /// FormClosingHandler reads them; isClosed becomes true in FormClosedHandler and is read by
        /// a parent's child-closing pass.
        /// </summary>
        private bool isClosing;
        private bool isClosed;
        private bool closeByParent;
        private ValidationFactory validationFactory;
        /// <summary>
        /// Nested WorkflowFormInitializer created in the constructor; it owns the XML document and
        /// every load and initialize step for this form.
        /// </summary>
        private IWorkflowFormInitializer formInitializer;
        /// <summary>
        /// Last value given to IsBusy; the waiting indicator itself is driven by animationSenders,
        /// not by this flag.
        /// </summary>
        private bool isBusy;

        protected string statusAuthorName = string.Empty;
        /// <summary>
        /// Fired-check counts per group name, used by GetChecking when a group is asked for; a
        /// group appears only after its first addition.
        /// </summary>
        private Dictionary<string, int> firedCheckingCountByGroupDictionary = new Dictionary<string, int>();
        private Dictionary<string, IParameter> parameters = new Dictionary<string, IParameter>();
        protected Dictionary<string, IGetDataConnection> dataConnections = new Dictionary<string, IGetDataConnection>();
        private Dictionary<string, IAccessPointDataConnection> accessPointDataConnections = new Dictionary<string, IAccessPointDataConnection>();
        private Dictionary<string, ISetDataConnection> setDataConnections = new Dictionary<string, ISetDataConnection>();
        protected Dictionary<string, ICondition> conditions = new Dictionary<string, ICondition>();
        protected Dictionary<string, ICommand> commands = new Dictionary<string, ICommand>();
        protected Dictionary<string, List<IAccessPointDataConnection>> accessPoints = new Dictionary<string, List<IAccessPointDataConnection>>();
        protected Dictionary<string, IContextMenu> contextMenus = new Dictionary<string, IContextMenu>();
        protected Dictionary<string, IControl> controls = new Dictionary<string, IControl>();
        /// <summary>
        /// Controls whose ValueChanged is currently true; a HashSet, so repeated true reports from
        /// one control count it once.
        /// </summary>
        private HashSet<IControl> changedControls = new HashSet<IControl>();
        /// <summary>
        /// Filled through AddChildForm and emptied through RemoveChildForm; FormClosingHandler
        /// closes these before the form itself when isClosing is set.
        /// </summary>
        private HashSet<IWorkflowForm> childForms = new HashSet<IWorkflowForm>();
        /// <summary>
        /// Starts true and is cleared on the first FormClosed, so user form data is saved only once
        /// per instance.
        /// </summary>
        private bool isFirstClosed = true;
        private bool issueAddVisible = true;
        private bool issueListVisible = true;
        /// <summary>
        /// One entry per ShowAnimatedCommandForm call that passed its checks; the indicator appears
        /// with the first entry and disappears when the list is empty again, so shows and hides
        /// must pair by sender.
        /// </summary>
        private List<object> animationSenders = new List<object>();
        /// <summary>
        /// Guids of commands that currently hold the lock panel; the panel is removed only after
        /// all of them have called RemoveLockPanel.
        /// </summary>
        private HashSet<Guid> lockingCommands = new HashSet<Guid>();

        public event EventHandler ClipboardChanged;

        /// <summary>
        /// Событие, возникающее при изменении текущей даты и времени
        /// </summary>
        public event EventHandler DateTimeNowChanged;

        public event EventHandler Initialized;
        public event EventHandler BeforeShown;

        /// <summary>
        /// Событие, возникающее при завершении всей процедуры загрузки формы
        /// </summary>
        public event EventHandler Loaded;

        /// <summary>
        /// Raised by FormClosingHandler only outside the isClosing pass; with closeByParent a new
        /// args object is passed, so a Cancel set by a subscriber then stays on that new object.
        /// </summary>
        public event FormClosingEventHandler Closing;
        public event EventHandler Closed;
        public event EventHandler FocusLost;
        public event EventHandler FormClick;
        public event EventHandler FormSwiped;
        public event EventHandler FormDoubleClick;
        public event EventHandler FormLeftClick;
        public event EventHandler FormLeftDoubleClick;
        public event EventHandler FormRightClick;
        public event EventHandler FormRightDoubleClick;
        public event EventHandler FormKeyDown;
        public event EventHandler FormKeyPress;
        public event EventHandler FormResize;
        public event AccessPointChangeHandler AccessPointChange;
        public event EventHandler LocaleChanged;
        public event EventHandler Disposed;
        public event PropertyChangeHandler PropertyChange;

        /// <summary>
        /// Static, so every form's LoginChanged subscription lands in one shared list, and
        /// OnLoginChanged notifies subscribers of all forms at once.
        /// </summary>
        public static event LoginChangedHandler GlobalLoginChanged;
        /// <summary>
        /// Instance-looking wrapper over the static GlobalLoginChanged: adding a handler through
        /// any form subscribes it for logins raised from every form.
        /// </summary>
        public event LoginChangedHandler LoginChanged
        {
            add { GlobalLoginChanged += value; }
            remove { GlobalLoginChanged -= value; }
        }

        public string UserName
        {
            get
            {
                return EngineConnection.UserName;
            }
        }

        public string UserFullName
        {
            get
            {
                return EngineConnection.UserFullName;
            }
        }

        /// <summary>
        /// Регулирует показ сообщений в статус-баре формы и анимации ожидания
        /// </summary>
        private bool isLoaded { get; set; }

        /// <summary>
        /// Флаг, указывающий на то, что форма реализована в отдельном процессе
        /// </summary>
        public bool IsThread { get; private set; }

        /// <summary>
        /// Состояние кнопки IssueAdd на status-bar формы
        /// </summary>
        private bool IssueAddVisible
        {
            get
            {
                return this.issueAddVisible;
            }

            // The stored flag is kept even without a status bar, so InitForm can read it before
            // the bar exists and IssueCountChangedHandler applies it once the bar is created.
            set
            {
                this.issueAddVisible = value;
                if (this.statusBar != null)
                    this.statusBar.IssueAddButton.Visible = this.issueAddVisible && WorkflowServerClient.Enabled;
            }
        }

        /// <summary>
        /// Состояние кнопки IssueList на status-bar формы
        /// </summary>
        private bool IssueListVisible
        {
            get
            {
                return this.issueListVisible;
            }

            set
            {
                this.issueListVisible = value;
                // The list button is only updated while the workflow server client is enabled;
                // otherwise its visibility stays as it was, while the flag is still stored.
                if (this.statusBar != null)
                    if (WorkflowServerClient.Enabled)
                        this.statusBar.IssueListButton.Visible = this.issueListVisible && WorkflowServerClient.Enabled;
            }
        }

        /// <summary>
        /// Количество появившихся запросов для текущего пользователя
        /// </summary>
        private long IssueCount
        {
            get
            {
                // Read from the shared workflow server client, so every form reports the same
                // count rather than a value of its own.
                return WorkflowServerClient.IssueCount;
            }
        }
        protected override bool ShowWithoutActivation
        {
            get
            {
                return this.showWithoutFocus;
            }
        }
        public bool IsClosing
        {
            get
            {
                return isClosing;
            }
        }

        /// <summary>
        /// Регулирует показ сообщений в статус-баре формы и анимации ожидания
        /// </summary>
        public bool EnableWaitingAnimation { get; set; }
        #region События

        /// <summary>
        /// Событие, возникающие при завершении инициализации формы
        /// </summary>
        protected void OnInitialized()
        {
            // initialized is set before the event, so handlers and later lookups already see
            // IsInitialized true and stop loading objects from the XML on demand.
            this.initialized = true;

            if (Initialized != null)
                Initialized(this, null);
        }

        /// <summary>
        /// Событие, возникающие при завершении загрузки формы
        /// </summary>
        protected void OnLoaded()
        {
            // Loaded is queued on the main thread, so its handlers run there whatever thread
            // OnShown finishes on.
            Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
            {
                if (Loaded != null)
                    Loaded(this, null);
            });

        }

        /// <summary>
        /// Событие, возникающие перед закрытием формы
        /// </summary>
        /// <param name="args"></param>
        protected void OnClosing(FormClosingEventArgs args)
        {
            if (Closing != null)
                Closing(this, args);
        }

        /// <summary>
        /// Событие, возникающие при закрытии формы
        /// </summary>
        protected void OnClosed()
        {
            if (Closed != null)
                Closed(this, null);
        }

        /// <summary>
        /// Событие, возникающие при потере фокуса формой
        /// </summary>
        protected void OnFocusLost()
        {
            if (FocusLost != null)
                FocusLost(this, null);
        }

        /// <summary>
        /// Событие, возникающие при щелчке на пустой части формы
        /// </summary>
        protected void OnFormClick()
        {
            if (FormClick != null)
                FormClick(this, null);
        }

        /// <summary>
        /// Событие, возникающие при двойном щелчке на пустой части формы
        /// </summary>
        protected void OnFormDoubleClick()
        {
            if (FormDoubleClick != null)
                FormDoubleClick(this, null);
        }

        /// <summary>
        /// Событие, возникающие при щелчке левой кнопкой мыши на пустой части формы
        /// </summary>
        /// <param name="args"></param>
        protected void OnFormLeftClick(MouseEventArgs args)
        {
            if (FormLeftClick != null)
                FormLeftClick(this, args);
        }

        /// <summary>
        /// Событие, возникающие при двойном щелчке левой кнопкой мыши на пустой части формы
        /// </summary>
        /// <param name="args"></param>
        protected void OnFormLeftDoubleClick(MouseEventArgs args)
        {
            if (FormLeftDoubleClick != null)
                FormLeftDoubleClick(this, args);
        }

        /// <summary>
        /// Событие, возникающие при щелчке правой кнопкой мыши на пустой части формы
        /// </summary>
        /// <param name="args"></param>
        protected void OnFormRightClick(MouseEventArgs args)
        {
            if (FormRightClick != null)
                FormRightClick(this, args);
        }

        /// <summary>
        /// Событие, возникающие при двойном щелчке правой кнопкой мыши на пустой части формы
        /// </summary>
        /// <param name="args"></param>
        protected void OnFormRightDoubleClick(MouseEventArgs args)
        {
            if (FormRightDoubleClick != null)
                FormRightDoubleClick(this, args);
        }

        /// <summary>
        /// Событие, возникающие при нажатии клавиши на клавиатуре
        /// </summary>
        /// <param name="args"></param>
        protected void OnFormKeyPress(KeyPressEventArgs key)
        {
            if (FormKeyPress != null)
                FormKeyPress(this, key);
        }

        /// <summary>
        /// Событие, возникающие при изменении размеров формы
        /// </summary>
        protected void OnSizeChanged()
        {
            // Reports all four geometry properties on any size change, without checking which of
            // them actually changed.
            OnPropertyChange(WorkflowForm.HEIGHT_ELEMENT);
            OnPropertyChange(WorkflowForm.WIDTH_ELEMENT);
            OnPropertyChange(WorkflowForm.TOP_ELEMENT);
            OnPropertyChange(WorkflowForm.LEFT_ELEMENT);
        }

        /// <summary>
        /// Событие, возникающие при изменении размеров формы
        /// </summary>
        protected void OnResize()
        {
            if (FormResize != null)
                FormResize(this, null);
        }

        /// <summary>
        /// Событие, возникающие при изменении параметров локализации
        /// </summary>
        protected void OnLocaleChanged()
        {
            if (LocaleChanged != null)
                LocaleChanged(this, null);
        }
        /// <summary>
        /// Событие, возникающие при любом изменении свойства
        /// </summary>
        /// <param name="propertyName">Имя свойства</param>
        protected void OnPropertyChange(string propertyName)
        {
            // Every SetProperty branch and several internal changes go through here; subscribers
            // receive the form and the property name, not the new value.
            if (PropertyChange != null)
                PropertyChange(this, propertyName);
        }

        /// <summary>
        /// Событие, возникающие при изменении данных пользователя (входе в аккаунт или выходе из него)
        /// </summary>
        public static void OnLoginChanged()
        {
            // Static: one call notifies subscribers registered through any form's LoginChanged;
            // LogonAsUser calls it after a successful logon.
            if (GlobalLoginChanged != null)
                GlobalLoginChanged();
        }

        #endregion

        #region Дополнительные функции для cs-файлов

        /// <summary>
        /// Получить путь к текущей форме
        /// </summary>
        /// <returns></returns>
        public string GetPath()
        {
            // Empty when the form was opened with a bare file name; otherwise ends with a
            // directory separator.
            return path;
        }

        public IWorkflowEngineClient WorkflowEngineClient
        {
            get
            {
                return EngineConnection.Client;
            }
        }

        /// <summary>
        /// Получить версию приложения (тип string)
        /// </summary>
        /// <returns></returns>
        public string GetAppVersion()
        {
            return Portation.Customs.AppTools.GetVersionNumber();
        }

        /// <summary>
        /// Captured once when the form is created and marked Local; it never advances by itself, so
        /// DateTimeNow stays fixed until DateTimeNow or RefreshDateTimeNow is set or ResetBaseState
        /// runs.
        /// </summary>
        private DateTime dateTimeNow = DateTime.SpecifyKind(DateTime.Now, DateTimeKind.Local);

        /// <summary>
        /// The current value is read once only to learn the property's runtime type, and each
        /// animation step converts the double to that type. Example: an int property animated from
        /// 0 to 100 receives Convert.ChangeType(37.6, int) = 38 at that step. The value is written
        /// back through SetProperty under the Value key.
        /// </summary>
        public Animation GetAnimation(string propertyName, IControl control, double startValue, double finishValue)
        {
            Type propertyType = control.GetProperty(propertyName, null).GetType();
            return new Animation(v => control.SetProperty(propertyName, new Dictionary<string, object>() { { VALUE_PARAMETER, Convert.ChangeType(v, propertyType) } }), startValue, finishValue);
        }

        [Obsolete("Сохранено для обратной совместимости")]
        public Animation GetAnimation(PropertyInfo property, Control control, double startValue, double finishValue)
        {
            // Same conversion as the overload above, but sets a reflected property directly on the
            // control instead of going through SetProperty.
            return new Animation(v => property.SetValue(control, Convert.ChangeType(v, property.PropertyType)), startValue, finishValue);
        }

        public Xamarin.Plugin.Calendar.Controls.Calendar GetCalendar()
        {
            return new Xamarin.Plugin.Calendar.Controls.Calendar();
        }

        private void InitializeComponent()
        {
            this.DoubleBuffered = true;
            this.Name = "WorkflowForm";
            this.Text = "Wokflow Forms";
        }
        #endregion

        #region debag message enable
        /// <summary>
        /// Показывать ли сообщение с диагностикой загрузки формы
        /// </summary>
        private bool showDiagMessage;
        #endregion
        /// <summary>
        /// Создание экземпляра формы
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="path"></param>
        /// <param name="application"></param>
        /// <param name="parameters"></param>
        /// <param name="isModal"></param>
        /// <param name="scaleFactor"></param>
        /// <param name="showWithoutFocus"></param>
        /// <param name="isPopup"></param>
        /// <param name="isThread"></param>
        public WorkflowForm(IWorkflowForm parentForm, string path, WorkflowFormsApp application, Dictionary<string, object> parameters, bool isModal, float scaleFactor, bool showWithoutFocus, bool isPopup, bool isThread) : base(isPopup)
        {
            // The steps run in this order because BasicInitialize at the end reads the path, scale
            // factor and event wiring set up here; the XML is not touched before the initializer
            // is created.
            InitializeComponent();
            // The debug timer is set up once per form with the app-wide debug flag and path;
            // LoadSettings and LoadWithLoadMode then time their stages with it.
            FormObjects.DebugTimeChecker.Initialize(IsDebugMode, DebugPath);
            // Copied from the application at construction; LoadWithLoadMode reads it to choose how
            // data connections load.
            LoadMode = application.LoadMode;

            if (parentForm != null)
            {
                this.parentForm = parentForm;
            }
            else
            {
                // A root form is its own parent, so GetParentForm never returns null and
                // LoadWithLoadMode reports a failed load on this form's own status bar.
                this.parentForm = this;
            }
            this.xmlPath = path;
            // The parameters are copied so later changes by the caller do not affect the stored
            // input.
            this.inputParameters = new Dictionary<string, object>(parameters);
            this.scaleFactor = scaleFactor;
            this.showWithoutFocus = showWithoutFocus;
            // Popup forms get system padding; every form gets a keyboard offset whether or not it
            // is a popup.
            this.IsPopup = isPopup;
            this.HasSystemPadding = isPopup;
            this.HasKeyboardOffset = true;

            // Each platform event is routed to a private handler that raises the form's own event
            // and logs any exception a subscriber throws.
            this.FormClosing += FormClosingHandler;
            this.FormClosed += FormClosedHandler;
            this.Deactivate += FormFocusLostHandler;
            this.Click += ClickHandler;
            this.Swiped += (s, e) => SwipeHandler(s, (SwipeEventArgs)e);
            this.DoubleClick += DoubleClickHandler;
            this.SizeChanged += FormSizeChangedHandler;
            this.Resize += FormResizeHandler;

            this.application = application;
            // Subscribed here and removed in FormClosedHandler; the handler rebuilds the text
            // manager on each locale change.
            this.application.LocaleChanged += ApplicationLocaleChanged;

            // The form directory keeps a trailing separator so GetPath(string) can append a
            // relative name directly.
            path = Common.TrimPathInvalidChars(path);
            // Example on a platform whose separator is '/': 'forms/orders/main.xml' gives the full
            // path of 'forms/orders/', while 'main.xml' alone gives an empty base, so its relative
            // paths are returned as written.
            if (path.LastIndexOf(Path.DirectorySeparatorChar) >= 0)
                this.path = Path.GetFullPath(path.Remove(path.LastIndexOf(Path.DirectorySeparatorChar)) + Path.DirectorySeparatorChar);
            else
                this.path = string.Empty;

            // Marks a form handled from another thread; FormClosingHandler closes such children
            // through CloseFormThread instead of CloseForm.
            this.IsThread = isThread;
            this.EnableWaitingAnimation = true;

            // The base initialization runs inside the waiting animation; before initialization
            // ShowAnimatedCommandForm always shows it.
            ShowAnimatedCommandForm(this);
            // Creating the initializer loads the XML document; BasicInitialize then reads colours,
            // fonts, input parameters, locale and the form attributes, and may throw out of this
            // constructor on invalid XML.
            this.formInitializer = new WorkflowFormInitializer(this, this.xmlPath);
            this.formInitializer.BasicInitialize(parameters);
            HideAnimatedCommandForm(this);
        }

        /// <summary>
        /// Subscribes to the shared issue counter always, but to the two buttons only when a status
        /// bar exists; HelpDeskRemoveListeners undoes the same steps and also removes and disposes
        /// the bar.
        /// </summary>
        private void HelpDeskAddListeners()
        {
            // IssueCountChanged is static, so it holds a reference to this form until
            // HelpDeskRemoveListeners detaches it in FormClosedHandler.
            WorkflowServerClient.IssueCountChanged += IssueCountChangedHandler;
            if (this.statusBar != null)
            {
                this.statusBar.IssueAddButton.Click += IssueAddButtonClickHandler;
                this.statusBar.IssueListButton.Click += IssueListButtonClickHandler;
            }
        }

        private void HelpDeskRemoveListeners()
        {
            WorkflowServerClient.IssueCountChanged -= IssueCountChangedHandler;
            if (this.statusBar != null)
            {
                this.statusBar.IssueAddButton.Click -= IssueAddButtonClickHandler;
                this.statusBar.IssueListButton.Click -= IssueListButtonClickHandler;
                this.Controls.Remove(this.statusBar);
                this.statusBar.Dispose();
            }
        }

        private void IssueAddButtonClickHandler(object sender, EventArgs e)
        {
            // Opens the help-desk form as a non-modal, non-popup child with no parameters; the
            // returned task is not awaited, so the click handler returns at once.
            ShowForm(this, helpDeskAddForm, false, new Dictionary<string, object>(), this.scaleFactor, false, false, false);
        }

        private void IssueListButtonClickHandler(object sender, EventArgs e)
        {
            ShowForm(this, helpDeskMainForm, false, new Dictionary<string, object>(), this.scaleFactor, false, false, false);
        }

        /// <summary>
        /// Загрузка формы
        /// </summary>
        private void LoadSettings()
        {
            // Initialization runs only once per load; after DeinitializeComponents clears
            // isLoaded, the next Show loads the XML objects again.
            if (!isLoaded)
            {
                // The indicator is shown before Initialize so it covers the whole object build;
                // the matching hide uses the same sender, keeping animationSenders balanced.
                ShowAnimatedCommandForm(this);

                // The start and end times feed only the diagnostics below, which run in debug
                // mode.
                DateTime init_start = DateTime.UtcNow;
                this.formInitializer.Initialize();
                OnInitialized();
                // Raised right after initialization so bindings on CheckingFired read the count
                // gathered while controls were created, which did not notify while uninitialized.
                OnPropertyChange(CHECKING_FIRED_PROPERTY);

                DateTime init_end = DateTime.UtcNow;

                HideAnimatedCommandForm(this);
                // Diagnostics are collected only in debug mode; any failure while collecting turns
                // into an error status instead of stopping the load.
                try
                {
                    if (IsDebugMode)
                    {
                        this.formInitializer.CollectDiagnostics((init_end - init_start).TotalSeconds);
                    }
                }
                catch
                {
                    SetStatus(StringManager.GetSysString("form_loaded_with_errors"), "");
                    SetAnimation(AnimationType.Error);
                }
            }
        }

        /// <summary>
        /// OnClosed is raised before the listeners are removed so current subscribers still get it.
        /// </summary>
        private void DeinitializeComponents()
        {
            OnClosed();
            // ResetBaseState drops the status-bar reference before Deinitialize disposes every
            // child control of the form, which includes that bar.
            ResetBaseState();
            RemoveAllListeners();
            this.formInitializer.Deinitialize();
        }

        /// <summary>
        /// Метод, очищающий основные поля формы
        /// </summary>
        private void ResetBaseState()
        {
            // DateTimeNow is set to the current time without raising DateTimeNowChanged.
            SetDateTimeNow(DateTime.Now);
            this.statusBar = null;
            this.statusAuthorName = string.Empty;
            this.changedControls.Clear();
            this.isChanged = false;
            this.isLoaded = false;
            this.initialized = false;
            // Both fired-check counters are reset together, so the form-wide and per-group results
            // agree again after a reload.
            this.firedCheckingCount = 0;
            firedCheckingCountByGroupDictionary.Clear();
        }

        /// <summary>
        /// Метод, очищающий список обработчиков события для формы
        /// </summary>
        private void RemoveAllListeners()
        {
            // Only these events are cleared; Initialized, BeforeShown, PropertyChange and the rest
            // keep their handlers across a reload.
            string[] eventNames = { "ClipboardChanged", "DateTimeNowChanged", "Loaded", "Closing", "Closed", "FocusLost", "FormClick", "FormDoubleClick", "FormLeftClick", "FormLeftDoubleClick", "FormRightClick", "FormRightDoubleClick", "FormResize", "AccessPointChange", "LocaleChanged" };
            Type type = GetType();
            // Each listed event has its whole current invocation list passed to
            // RemoveEventHandler, removing all subscribers in one call; an event with no
            // subscribers passes null and stays empty.
            foreach (string eventName in eventNames)
            {
                EventInfo eventInfo = type.GetEvent(eventName);
                // Reads the compiler-generated backing field with the event's name; an event
                // declared with custom add/remove accessors would have no such field and GetField
                // would return null.
                eventInfo.RemoveEventHandler(this, type.GetField(eventName, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(this) as Delegate);
            }
        }

        /// <summary>
        /// Обработчик события добавления/удаления связи между точкой доступа и источником данных
        /// </summary>
        /// <param name="dataConnection"></param>
        /// <param name="name"></param>
        private void AccessPointChangeHandler(IAccessPointDataConnection dataConnection, string name)
        {
            // Forwards access-point changes from data connections to form subscribers; attached to
            // each access-point connection in InitializeAccessPointDataConnection.
            if (AccessPointChange != null)
                AccessPointChange(dataConnection, name);
        }

        #region Обработчики событий для элементов формы

        private void FormClosingHandler(object sender, FormClosingEventArgs args)
        {
            // A locked form never closes; the attempt is cancelled and the lock panel shows its
            // text instead.
            if(IsLocked)
            {
                
                args.Cancel = true;
                ToggleLockPanel();
                return;
            }
            // Two passes: when isClosing is true (CloseForm with acceptClose false) only the child
            // forms are closed and Closing is not raised; otherwise Closing subscribers are asked.
            // Exceptions from either pass are logged, not rethrown.
            try
            {
                if (isClosing)
                {
                    bool close = true;

                    // Non-thread children are copied to an array before closing because closing a
                    // child may remove it from childForms while it is being enumerated.
                    IWorkflowForm[] childFormsCopy = childForms.Where(s => ((WorkflowForm)s).IsThread == false).ToArray();
                    // Thread children are closed through BeginInvoke, so their close has not
                    // happened yet here; one that already reports IsClosed blocks the parent
                    // close.
                    foreach (IWorkflowForm form in childForms.Where(s => ((WorkflowForm)s).IsThread == true).ToArray())
                    {
                        ((WorkflowForm)form).CloseFormThread(true, true);
                        if (form.IsClosed)
                            close = false;
                    }

                    // The loop stops at the first child that refuses to close, leaving the
                    // remaining children open.
                    for (int i = 0; i < childFormsCopy.Length && close; i++)
                    {
                        IWorkflowForm form = childFormsCopy[i];
                        // CloseForm(true, true) gives the child isClosing false and closeByParent
                        // true, so if the child's FormClosingHandler runs it takes the subscriber
                        // branch and reports CloseReason.FormOwnerClosing instead of closing its
                        // own children first.
                        form.CloseForm(true, true);
                        if (!form.IsClosed)
                            close = false;
                    }

                    // If any child stayed open the closing flags are reset, so a later plain close
                    // starts the child-closing pass again.
                    if (!close)
                    {
                        isClosing = false;
                        closeByParent = false;
                    }
                }
                else
                {
                    // When the parent triggers the close, subscribers see
                    // CloseReason.FormOwnerClosing, so they can tell it from a user close while
                    // keeping the current Cancel value.
                    if (this.closeByParent)
                    {
                        OnClosing(new FormClosingEventArgs(CloseReason.FormOwnerClosing, args.Cancel));
                    }
                    else
                    {
                        OnClosing(args);
                    }

                    // A handler that cancelled leaves isClosing false, and closeByParent is reset
                    // so a later user close is not reported as closed by the owner.
                    if (!isClosing)
                        this.closeByParent = false;
                }
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = StringManager.GetLogString("form_closing_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this });
            }
        }

        private void FormClosedHandler(object sender, FormClosedEventArgs args)
        {
            try
            {
                // isClosed is set before the steps that can throw, so the flag holds even when
                // raising Closed, saving user data or removing listeners fails and is logged.
                this.isClosed = true;

                OnClosed();

                // User form data is saved only on the first close of this instance, even if
                // FormClosed is raised again.
                if (isFirstClosed)
                {
                    isFirstClosed = false;
                    UserFormInfoData.Instance.SaveUserFormData(Name);
                }
                // Help-desk listeners are detached and the status bar disposed on every close, not
                // only on the first.
                HelpDeskRemoveListeners();
                application.LocaleChanged -= ApplicationLocaleChanged;
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = StringManager.GetLogString("form_closed_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this });
            }
        }

        private void FormFocusLostHandler(object sender, EventArgs args)
        {
            // Each UI handler below wraps its event call in try/catch, so a throwing subscriber is
            // logged under its own message key instead of escaping to the caller.
            try
            {
                OnFocusLost();
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = StringManager.GetLogString("form_focus_lost_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this });
            }
        }

        private void ClickHandler(object sender, EventArgs args)
        {
            try
            {
                OnFormClick();
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = StringManager.GetLogString("form_click_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this });
            }
        }

        private void SwipeHandler(object sender, SwipeEventArgs args)
        {
            try
            {
                // The swipe args are passed on unchanged, unlike the click, double-click and focus
                // events, which pass null args.
                FormSwiped?.Invoke(this, args);
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry
                 {
                     Message = StringManager.GetLogString("form_swipe_error") + e.ToPrettyString(),
                     Severity = EventLogEntryType.Error,
                     Form = this
                 });
            }
        }
        private void DoubleClickHandler(object sender, EventArgs args)
        {
            try
            {
                OnFormDoubleClick();
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = StringManager.GetLogString("form_double_click_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this });
            }
        }

        /// <summary>
        /// Only the left and right buttons raise an event; any other button is ignored without
        /// logging.
        /// </summary>
        private void MouseClickHandler(object sender, MouseEventArgs args)
        {
            try
            {
                if (args.Button == MouseButtons.Left)
                {
                    OnFormLeftClick(args);
                }
                else if (args.Button == MouseButtons.Right)
                {
                    OnFormRightClick(args);
                }
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = StringManager.GetLogString("form_mouse_click_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this });
            }
        }

        /// <summary>
        /// Same routing as MouseClickHandler, but for double clicks: left goes to
        /// FormLeftDoubleClick, right to FormRightDoubleClick, others are ignored.
        /// </summary>
        private void MouseDoubleClickHandler(object sender, MouseEventArgs args)
        {
            try
            {
                if (args.Button == MouseButtons.Left)
                {
                    OnFormLeftDoubleClick(args);
                }
                else if (args.Button == MouseButtons.Right)
                {
                    OnFormRightDoubleClick(args);
                }
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = StringManager.GetLogString("form_mouse_double_click_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this });
            }
        }

        private void FormSizeChangedHandler(object sender, EventArgs args)
        {
            try
            {
                OnSizeChanged();
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = StringManager.GetLogString("form_sizes_change_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this });
            }
        }

        private void FormResizeHandler(object sender, EventArgs args)
        {
            try
            {
                OnResize();
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = StringManager.GetLogString("form_size_change_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this });
            }
        }
        #region Обработчики событий для WorkflowServer

        /// <summary>
        /// Обработчик события изменения счетчика issue
        /// </summary>
        private void IssueCountChangedHandler(object sender, EventArgs e)
        {
            if (this.statusBar != null)
            {
                // Zero issues leave the button text empty instead of showing 0; for example, 3
                // issues show the text "3".
                this.statusBar.IssueListButton.Text = WorkflowServerClient.IssueCount > 0 ? Convert.ToString(WorkflowServerClient.IssueCount) : string.Empty;
                this.statusBar.IssueListButton.Visible = this.IssueListVisible && WorkflowServerClient.Enabled;
                this.statusBar.IssueAddButton.Visible = this.IssueAddVisible;

            }
            // IssueCount is reported even when the form has no status bar, so bindings on it still
            // update.
            OnPropertyChange(WorkflowForm.HELP_DESK_ISSUE_COUNT_PROPERTY);
        }
        #endregion

        /// <summary>
        /// Обработчик события изменения локализации
        /// </summary>
        private void ApplicationLocaleChanged(object sender, EventArgs args)
        {
            try
            {
                // The text manager is rebuilt before LocaleChanged fires, so subscribers,
                // including the title handler attached in InitForm, read texts for the new
                // culture.
                this.formInitializer.ReloadLocale();
                OnLocaleChanged();
            }
            catch (Exception e)
            {
                Logger.Write(new LogEntry { Message = StringManager.GetLogString("application_locale_change_error") + e.ToPrettyString(), Severity = EventLogEntryType.Error, Form = this });
            }
        }

        #endregion

        #region Элементы формы

        /// <summary>
        /// Null when the XML sets StatusBar to false and again after ResetBaseState; most status
        /// helpers below check for null first.
        /// </summary>
        public StatusBar StatusBar
        {
            get
            {
                return this.statusBar;
            }
        }
        #endregion

        public float ScaleFactor
        {
            get
            {
                return this.scaleFactor;
            }
        }

        public bool IsInitialized
        {
            get
            {
                return this.initialized;
            }
        }

        #region Получение объектов и атрибутов

        public FontStyle TryGetFont(string name)
        {
            // Exact-case dictionary lookup; an unknown name returns null here, while GetFont
            // throws for it.
            if (fonts.ContainsKey(name))
                return fonts[name];
            return null;
        }

        public FontStyle GetFont(string name)
        {
            FontStyle font = TryGetFont(name);
            if (font != null)
                return font;
            throw new Exception(string.Format(StringManager.GetLogString("font_style_not_found"), name));
        }

        /// <summary>
        /// Получить описание типизированного атрибута (FontStyle) на форме по имени
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ifNullValue"></param>
        /// <returns></returns>
        public FontStyle GetFont(string name, FontStyle ifNullValue)
        {
            // Only a null name falls back to ifNullValue; an unknown non-null name still throws
            // from GetFont.
            if (name == null)
                return ifNullValue;
            return GetFont(name);
        }

        public string GetFontName(Portation.Font font)
        {
            // Linear search comparing the underlying fonts with Equals; the first style name whose
            // font matches is returned, so two styles sharing one font give whichever the
            // dictionary enumerates first.
            foreach (var f in fonts.Values)
            {
                if (f.Font.Equals(font))
                    return f.Name;
            }
            return null;
        }

        public Xamarin.Forms.Color? TryGetColor(string name)
        {
            // Hex strings not declared in the XML are parsed and cached under the hex text itself,
            // so GetColorName can later return that text.
            if (colors.ContainsKey(name))
                return colors[name];
            else if (colorCheckRegex.IsMatch(name))
            {
                // The regex finds six hex digits anywhere in the name and also allows commas, so a
                // matching name is not always a valid hex colour for FromHex.
                Xamarin.Forms.Color color = Xamarin.Forms.Color.FromHex(name);
                // Example: "#FF8800" not declared in the XML is parsed, stored under "#FF8800",
                // and later lookups with the same text hit the dictionary directly.
                colors[name] = color;
                return color;
            }
            return null;
        }

        public Xamarin.Forms.Color GetColor(string name)
        {
            System.Drawing.Color? color = TryGetColor(name);
            if (color != null)
                return (Xamarin.Forms.Color)color;
            throw new Exception(string.Format(StringManager.GetLogString("color_not_found"), name));
        }

        /// <summary>
        /// Получить описание типизированного атрибута (Color) на форме по имени
        /// </summary>
        /// <param name="name"></param>
        /// <param name="ifNullValue"></param>
        /// <returns></returns>
        public Xamarin.Forms.Color GetColor(string name, Xamarin.Forms.Color ifNullValue)
        {
            // As with fonts, only a null name falls back; an unknown non-null name throws from
            // GetColor.
            if (name == null)
                return ifNullValue;
            return GetColor(name);
        }

        /// <summary>
        /// Returns the first key whose colour is equal, so two names sharing one colour give
        /// whichever the dictionary enumerates first.
        /// </summary>
        public string GetColorName(Xamarin.Forms.Color color)
        {
            foreach (string key in colors.Keys)
            {
                if (colors[key] == color)
                    return key;
            }
            return null;
        }

        /// <summary>
        /// Получить описание типизированного элемента управления на форме по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IControl TryGetControl(string name)
        {
            // Outside the dictionary a control is loaded from XML only before initialization ends;
            // after that an unknown name returns null without reading XML.
            IControl result = null;

            if (controls.ContainsKey(name))
                result = controls[name];
            else if (!this.IsInitialized)
                result = this.formInitializer.TryLoadControl(name);

            // A control already in the dictionary but still uninitialized is initialized here, so
            // a lookup during loading can pull a control in ahead of its XML order.
            if (result != null && !result.IsInitialized)
                this.formInitializer.InitializeControl(result, name);

            return result;
        }

        /// <summary>
        /// Every Get method in this region wraps its Try counterpart and throws an exception with a
        /// localized "not found" message instead of returning null.
        /// </summary>
        public IControl GetControl(string name)
        {
            IControl control = TryGetControl(name);
            if (control != null)
                return control;
            throw new Exception(string.Format(StringManager.GetLogString("object_not_found"), name));
        }

        public Dictionary<string, IControl> GetControls()
        {
            // Returns the form's own dictionary, not a copy, so adding or removing entries changes
            // the form's registry of controls.
            return controls;
        }

        /// <summary>
        /// Получить описание условия на форме по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ICondition TryGetCondition(string name)
        {
            ICondition condition = null;

            // Unlike TryGetControl, a condition found in the dictionary is returned as it is, even
            // if not yet initialized.
            if (conditions.ContainsKey(name))
                return conditions[name];
            else if (!this.IsInitialized)
                condition = this.formInitializer.TryLoadCondition(name);
            if (condition != null && !condition.IsInitialized)
                this.formInitializer.InitializeCondition(condition, name);
            return condition;
        }

        public ICondition GetCondition(string name)
        {
            ICondition condition = TryGetCondition(name);
            if (condition != null)
                return condition;
            throw new Exception(string.Format(StringManager.GetLogString("condition_not_found"), name));
        }

        public IGetDataConnection TryGetDataConnection(string name)
        {
            if (dataConnections.ContainsKey(name))
                return dataConnections[name];

            // Data connections are looked up in XML even after initialization, unlike controls,
            // commands and conditions.
            object dataConnection = this.formInitializer.TryLoadInitializedDataConnection(name);
            // A name that belongs to a data connection of another kind is loaded and registered
            // anyway, but null is returned here.
            return dataConnection as IGetDataConnection;
        }

        public IGetDataConnection GetDataConnection(string name)
        {
            IGetDataConnection dataConnection = TryGetDataConnection(name);
            if (dataConnection != null)
                return dataConnection;
            throw new Exception(string.Format(StringManager.GetLogString("get_data_connection_not_found"), name));
        }

        public ISetDataConnection TryGetSetDataConnection(string name)
        {
            if (setDataConnections.ContainsKey(name))
                return setDataConnections[name];

            // Same path as TryGetDataConnection: a set connection not yet registered is searched
            // in the XML by name, created, registered and initialized here.
            object dataConnection = this.formInitializer.TryLoadInitializedDataConnection(name);
            return dataConnection as ISetDataConnection;
        }

        public IAccessPointDataConnection GetAccessPointDataConnection(string name)
        {
            IAccessPointDataConnection dataConnection = TryGetAccessPointDataConnection(name);
            if (dataConnection != null)
                return dataConnection;
            throw new Exception(string.Format(StringManager.GetLogString("access_point_dc_not_found"), name));
        }

        public IAccessPointDataConnection TryGetAccessPointDataConnection(string name)
        {
            if (accessPointDataConnections.ContainsKey(name))
                return accessPointDataConnections[name];

            // Same path again for access-point connections; a name that belongs to another kind of
            // connection is loaded and registered but returns null.
            object dataConnection = this.formInitializer.TryLoadInitializedDataConnection(name);
            return dataConnection as IAccessPointDataConnection;
        }

        public ISetDataConnection GetSetDataConnection(string name)
        {
            ISetDataConnection dataConnection = TryGetSetDataConnection(name);
            if (dataConnection != null)
                return dataConnection;
            throw new Exception(string.Format(StringManager.GetLogString("set_data_connection_not_found"), name));
        }

        /// <summary>
        /// Получить описание команды на форме по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ICommand TryGetCommand(string name)
        {
            ICommand command = null;

            // A dictionary hit returns at once; otherwise, only before initialization ends, the
            // command is created from the XML and initialized before it is returned.
            if (commands.ContainsKey(name))
                return commands[name];
            else if (!this.IsInitialized)
                command = this.formInitializer.TryLoadCommand(name);


            if (command != null && !command.IsInitialized)
                this.formInitializer.InitializeCommand(command, name);

            return command;
        }

        public ICommand GetCommand(string name)
        {
            ICommand command = TryGetCommand(name);
            if (command != null)
                return command;
            throw new Exception(string.Format(StringManager.GetLogString("command_not_found"), name));
        }

        /// <summary>
        /// Получить описание контекстного меню на форме по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IContextMenu TryGetContextMenu(string name)
        {
            IContextMenu contextMenu = null;

            // Context menus follow the command pattern: only a menu newly loaded from the XML is
            // initialized here, a registered one is returned as it is.
            if (contextMenus.ContainsKey(name))
                return contextMenus[name];
            else if (!this.IsInitialized)
                contextMenu = this.formInitializer.TryLoadContextMenu(name);

            if (contextMenu != null && !contextMenu.IsInitialized)
                this.formInitializer.InitializeContextMenu(contextMenu, name);

            return contextMenu;
        }

        public IContextMenu GetContextMenu(string name)
        {
            IContextMenu contextMenu = TryGetContextMenu(name);
            if (contextMenu != null)
                return contextMenu;
            throw new Exception(string.Format(StringManager.GetLogString("context_menu_not_found"), name));
        }

        /// <summary>
        /// Получить описание элемента контекстного меню на форме по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public AbstractMenuItem TryGetMenuToolStripItem(string name)
        {
            AbstractMenuItem item = null;
            // Searches only context menus already registered, in dictionary enumeration order, and
            // returns the first item with that name; equally named items in two menus resolve to
            // the first menu enumerated.
            foreach (IContextMenu cm in contextMenus.Values)
            {
                item = cm.GetToolStripItem(name);
                if (item != null)
                    return item;
            }
            return item;
        }

        public AbstractMenuItem GetMenuToolStripItem(string name)
        {
            AbstractMenuItem item = TryGetMenuToolStripItem(name);
            if (item != null)
                return item;
            throw new Exception(string.Format(StringManager.GetLogString("menu_element_not_found"), name));
        }

        /// <summary>
        /// Получить описание элемента управления или элемента контекстного меню на форме по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IPropertied TryGetControlOrToolStripItem(string name)
        {
            // Controls take priority, so a control and a menu item sharing a name resolve to the
            // control; TryGetControl may also load the control from the XML first.
            IPropertied propertied = TryGetControl(name);
            if (propertied != null)
                return propertied;
            propertied = TryGetMenuToolStripItem(name);
            if (propertied != null)
                return propertied;
            return null;
        }

        public IPropertied GetControlOrToolStripItem(string name)
        {
            IPropertied propertied = TryGetControlOrToolStripItem(name);
            if (propertied != null)
                return propertied;
            throw new Exception(string.Format(StringManager.GetLogString("object_or_menu_element_not_found"), name));
        }

        /// <summary>
        /// Получить описание элемента управления или элемента контекстного меню или простого контекстного меню на форме по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IPropertied TryGetControlOrToolStripItemOrContextMenu(string name)
        {
            // Context menus are tried last, after controls and menu items, so a shared name never
            // resolves to the menu.
            IPropertied propertied = TryGetControlOrToolStripItem(name);
            if (propertied != null)
                return propertied;
            propertied = TryGetContextMenu(name);
            if (propertied != null)
                return propertied;
            return null;
        }

        public IPropertied GetControlOrToolStripItemOrContextMenu(string name)
        {
            IPropertied propertied = TryGetControlOrToolStripItemOrContextMenu(name);
            if (propertied != null)
                return propertied;
            throw new Exception(String.Format(StringManager.GetLogString("object_or_menu_element_or_context_menu_not_found"), name));
        }

        public bool GetAccessPointValue(string name)
        {
            List<IAccessPointDataConnection> dataConnections = GetAccessPointDataConnectionList(name);
            // A name served by zero or several data connections throws; use the overload with a
            // data connection name to pick one.
            if (dataConnections.Count == 1)
                return dataConnections[0].GetAccessPointValue(name);
            throw new Exception(string.Format(StringManager.GetLogString("access_point_used_multiple_times"), name));
        }

        /// <summary>
        /// Picks the connection by exact-case name among those serving the access point; an unknown
        /// access point throws from GetAccessPointDataConnectionList before any name is compared.
        /// </summary>
        public bool GetAccessPointValue(string name, string dataConnectionName)
        {
            IAccessPointDataConnection dataConnection = GetAccessPointDataConnectionList(name).FirstOrDefault(dc => dc.Name == dataConnectionName);
            if (dataConnection != null)
                return dataConnection.GetAccessPointValue(name);
            throw new Exception(string.Format(StringManager.GetLogString("access_point_not_found"), name, dataConnectionName));
        }

        private List<IAccessPointDataConnection> GetAccessPointDataConnectionList(string name)
        {
            List<IAccessPointDataConnection> result = null;

            // GetAccessPointDataConnectionList throws instead of returning null when the access
            // point is unknown.
            if (accessPoints.ContainsKey(name))
                result = accessPoints[name];
            else if (!this.IsInitialized)
                result = this.formInitializer.TryLoadAccessPointDataConnectionList(name);

            if (result != null)
            {
                // Every connection in the list is initialized on demand, using the connection's
                // own name as the key into the initializer's node map.
                result.ForEach(dataConnection =>
                {
                    if (!dataConnection.IsInitialized)
                        this.formInitializer.InitializeDataConnection(dataConnection, dataConnection.Name);
                });
                return result;
            }
            throw new Exception(string.Format(StringManager.GetLogString("access_point_not_found_short"), name));
        }

        public string GetLocalizedText(string id)
        {
            return this.textManager.GetText(id);
        }

        public void AddChangeFormControl(IControl control)
        {
            // Links the control's property changes to ControlPropertyChangeHandler, which
            // maintains changedControls and the form's changed flag.
            control.PropertyChange += ControlPropertyChangeHandler;
        }

        protected void SetChanged(bool newValue)
        {
            // FormChanged is raised only on a real transition; setting the same value twice is
            // silent.
            if (isChanged != newValue)
            {
                isChanged = newValue;
                OnPropertyChange("FormChanged");
            }
        }

        /// <summary>
        /// Tracks which controls have unsaved changes; the form stays changed until the last
        /// changed control reports ValueChanged false.
        /// </summary>
        protected void ControlPropertyChangeHandler(IPropertied control, string propertyName)
        {
            if (propertyName.Equals("ValueChanged"))
            {
                if (ValueConverter.TryGetBoolValue(control.GetProperty("ValueChanged", new Dictionary<string, object>() { })))
                {
                    changedControls.Add((IControl)control);
                    SetChanged(true);
                }
                else
                {
                    changedControls.Remove((IControl)control);
                    // Example: controls A and B changed, A reverts, so the count is 1 and the form
                    // stays changed; B reverts, the count is 0 and FormChanged becomes false.
                    if (changedControls.Count == 0)
                        SetChanged(false);
                }
                // ChangedObjects is raised on every ValueChanged report, even when the set did not
                // change.
                OnPropertyChange(WorkflowForm.CHANGED_OBJECTS_PROPERTY);
            }
        }

        #endregion

        #region Функции добавления отображения пользователю в заданном формате

        public async Task ShowError(string title, string message)
        {
            await WorkflowFormsApp.OnError(title, message);
        }

        public async Task OnException(string title, Exception exception)
        {
            await WorkflowFormsApp.OnException(title, exception);
        }

        public async Task ShowImageViewer(bool isPopup, Xamarin.Forms.ImageSource imageSource, string imagePath)
        {
            await ImageViewer.Show(isPopup,imageSource,imagePath);
        }

        /// <summary>
        /// Установка текста в статус-бар и замок на последующие изменения до разблокировки
        /// </summary>
        /// <param name="message"></param>
        /// <param name="name"></param>
        public void SetStatus(string message, string name)
        {
            // The author name is recorded so only that author's UnsetStatus clears the text;
            // without a status bar neither text nor author is stored.
            if (this.statusBar != null)
            {
                this.statusBar.Text = message;
                this.statusAuthorName = name;
            }
        }

        /// <summary>
        /// Разблокирование изменений статуса и очистка статус-бара 
        /// </summary>
        /// <param name="name"></param>
        public void UnsetStatus(string name)
        {
            // A different name leaves the text in place; the recorded author is not cleared, so a
            // second UnsetStatus with the same name clears the text again.
            if (this.statusAuthorName == name)
                if (this.statusBar != null)
                {
                    this.statusBar.Text = string.Empty;
                }
        }
        public AbstractValidation GetValidation(Control control)
        {
            // Uses the factory chosen in InitForm from ValidationType, with its fonts and colours
            // already set there.
            return validationFactory.Create(control);
        }

        /// <summary>
        /// Упрощеное скрытие объекта с экранной формы, во избежании визуальных результатов пустого объекта.
        /// При этом все лежащие под ним объекты подтягиваются наверх.
        /// </summary>
        /// <param name="control">Объект на экранной форме для скрытия.</param>
        public void HideControl(Control control)
        {
            // Wraps one control in a list and hides it within its own parent, pulling the visible
            // siblings below it up.
            List<Control> array = new List<Control>();
            array.Add(control);
            HideControls(array, control.Parent);
        }

        /// <summary>
        /// Скрытие объекта с экранной формы, во избежании визуальных результатов пустого объекта.
        /// При этом все лежащие под ним объекты подтягиваются наверх.
        /// </summary>
        /// <param name="controls">Массив объектов на экранной форме для скрытия.</param>
        private void HideControls(List<Control> controls)
        {
            // Подготовка списка объектов
            Dictionary<Control, bool> used = new Dictionary<Control, bool>();
            // Every control starts unused; the loop takes each still unused control, collects all
            // controls that share its parent, and hides that group in one step.
            foreach (Control c in controls)
                used[c] = false;

            // Определение разрывов по вертикали
            foreach (Control c in controls)
            {
                if (!used[c])
                {
                    List<Control> lvl = GetLevelControls(controls, c, c.Parent, ref used);
                    HideControls(lvl, c.Parent);
                }
            }

        }

        /// <summary>
        /// Hides the controls and moves up the visible siblings below them. Example: hidden area
        /// 100–150, a sibling overlapping it ends at 140 and the next one below starts at 200, so
        /// those below move up by 200 − 140 − 5 = 55; with nothing overlapping they move up by 200
        /// − 100 = 100.
        /// </summary>
        private void HideControls(List<Control> controls, Control parent)
        {
            foreach (Control c in controls)
                c.Hide();

            Xamarin.Forms.Rectangle area = GetControlsArea(controls);

            // topOffset stays 0 when no visible sibling lies below the area, so nothing moves and
            // every hidden control gets a Tag of 0.
            int topOffset = 0;
            bool areaIntersection = false;
            int topIntersection = 0;
            bool areaBelowBottom = false;
            int topBelowBottom = 0;

            // Определение разрывов по вертикали
            foreach (Control c in parent.Controls)
            {
                // Hidden siblings are skipped, so only visible controls decide the gap that can be
                // closed.
                if (!c.Visible)
                    continue;
                // The overlap test uses inclusive edges: a sibling whose top equals the area's
                // bottom counts as overlapping, not as lying below.
                if (c.Top <= area.Bottom && c.Bottom >= area.Top)
                {
                    // Пересечение по Y
                    if (!areaIntersection || topIntersection < c.Bottom)
                    {
                        areaIntersection = true;
                        topIntersection = c.Bottom;
                    }

                }
                else if (c.Top > area.Bottom)
                {
                    // объект ниже
                    if (!areaBelowBottom || topBelowBottom > c.Top)
                    {
                        areaBelowBottom = true;
                        topBelowBottom = c.Top;
                    }
                }
            }

            if (areaBelowBottom)
            {
                if (areaIntersection) // объект внутри других объектов
                    topOffset = topBelowBottom - topIntersection - CONTROL_MARGIN;
                else // пространство на уровне объекта пустое
                    topOffset = (int)(topBelowBottom - area.Y);
            }

            // Подтягиваем объекты, расположенные ниже, вверх.
            if (topOffset > 0)
                foreach (Control c in parent.Controls)
                    if (!controls.Contains(c) && c.Top > area.Bottom)
                    {
                        // Controls below are moved whether visible or not, unlike the scan above,
                        // which only looked at visible ones; the shift used is then stored in each
                        // hidden control's Tag, replacing any earlier Tag value.
                        c.Top -= topOffset;
                    }

            // Запоминаем значения для показа объекта
            foreach (Control c in controls)
                c.Tag = topOffset;
        }

        /// <summary>
        /// Упрощеное отображение объекта на экранной форме, если ранее он был скрыт методом Hide
        /// </summary>
        /// <param name="control">Объекта на экранной форме для отображения.</param>
        public void ShowControl(Control control)
        {
            // Passes useHint false, so a shift stored in Tag is ignored and only overlapping
            // siblings decide how far the controls below are pushed.
            List<Control> array = new List<Control>();
            array.Add(control);
            ShowControls(array, control.Parent, false);
        }

        /// <summary>
        /// Скрытие объектов с экранной формы, во избежании визуальных результатов пустого объекта.
        /// При этом все лежащие под ним объекты подтягиваются наверх.
        /// </summary>
        /// <param name="controls">Массив объектов на экранной форме для скрытия.</param>
        public void HideControls(List<IControl> controls)
        {
            // Only Visible is changed here; the collected Windows controls are not used to move
            // the layout.
            List<Control> array = new List<Control>();
            foreach (IControl i in controls)
            {
                i.Visible = false;
                Control control = i.GetWindowsControl;
                if (control != null)
                    array.Add(control);
            }
        }

        /// <summary>
        /// Отображение объектов на экранной форме, если ранее он был скрыт методом Hide
        /// </summary>
        /// <param name="controls">Массив объектов на экранной форме для отображения.</param>
        public void ShowControls(List<IControl> controls)
        {
            // Only Visible is set to true on each control; no sibling is moved by this overload.
            List<Control> array = new List<Control>();
            foreach (IControl i in controls)
            {
                Control control = i.GetWindowsControl;
                if (control != null)
                    array.Add(control);
            }
            foreach (IControl i in controls)
            {
                i.Visible = true;
            }
        }

        /// <summary>
        /// Takes the given control plus every still unused control with the same parent, so each
        /// parent's group is moved once.
        /// </summary>
        private List<Control> GetLevelControls(List<Control> controls,
            Control control, Control parent, ref Dictionary<Control, bool> used)
        {
            List<Control> lvlControls = new List<Control>();
            lvlControls.Add(control);
            // The seed control is marked used first, so it is never placed in a second group even
            // when a later control shares its parent.
            used[control] = true;
            foreach (Control c in controls)
                if (!used[c] && (c.Parent).Equals(parent))
                {
                    used[c] = true;
                    lvlControls.Add(c);
                }
            return lvlControls;
        }

        private void ShowControls(List<Control> controls, bool useHint)
        {
            // Подготовка списка объектов
            Dictionary<Control, bool> used = new Dictionary<Control, bool>();
            // Same grouping as the hiding counterpart: controls are shown one parent group at a
            // time, and each group is passed with the same useHint.
            foreach (Control c in controls)
                used[c] = false;

            // Определение разрывов по вертикали
            foreach (Control c in controls)
            {
                if (!used[c])
                {
                    List<Control> lvl = GetLevelControls(controls, c, c.Parent, ref used);
                    ShowControls(lvl, c.Parent, useHint);
                }
            }
        }

        /// <summary>
        /// Pushes down every visible sibling from the topmost one that overlaps the controls' area.
        /// Example: area bottom 150 and an overlapping sibling at top 120 give 150 − 120 + 5 = 35,
        /// raised to the hidden shift in Tag when that is larger and hints are used.
        /// </summary>
        private void ShowControls(List<Control> controls, Control parent, bool useHint)
        {
            // Определение величины смещения объектов на форме
            int topOffset = 0;

            // Высота и координаты объединения
            Xamarin.Forms.Rectangle area = GetControlsArea(controls);

            // Определение разрывов по вертикали
            Control topMost = null;
            // Strict inequalities here, unlike the inclusive test in HideControls, so touching
            // edges do not count as overlap. With no overlapping sibling topMost stays null and
            // nothing is pushed, whatever the hint says.
            foreach (Control c in parent.Controls)
            {
                if (c.Visible && !controls.Contains(c))
                    // Пересечение хотя бы по одному измерению
                    if (c.Top < area.Bottom && c.Bottom > area.Top && c.Left < area.Right && c.Right > area.Left)
                        if (area.Bottom - c.Top > topOffset)
                        {
                            topOffset = (int)area.Bottom - c.Top;
                            topMost = c;
                        }
            }
            // Добавим зазор между объктами
            topOffset += CONTROL_MARGIN;

            // Проверка на подсказки
            if (useHint && controls[0].Tag is int && (int)controls[0].Tag > topOffset)
                topOffset = (int)controls[0].Tag;

            // Опускаем вниз все объекты, расположенные ниже и пересекающие визуальные объекты
            if (topMost != null)
            {
                // Only the first control's Tag serves as the hint for the whole group. The top is
                // captured before the loop because topMost moves inside it; everything at or below
                // that top moves, hidden controls included.
                int topMostTop = topMost.Top;
                foreach (Control c in parent.Controls)
                    if (!controls.Contains(c) && c.Top >= topMostTop)
                    {
                        c.Top += topOffset;
                    }
            }

            // Отобразим объекты
            foreach (Control c in controls)
                c.Show();
        }

        /// <summary>
        /// Получить область, занимаемую всеми объектами
        /// </summary>
        /// <param name="controls"></param>
        /// <returns></returns>
        private Xamarin.Forms.Rectangle GetControlsArea(List<Control> controls)
        {
            // −1 marks an unset edge, so the first control sets all four edges; the result is the
            // union of the controls' bounds.
            Xamarin.Forms.Rectangle area = new Xamarin.Forms.Rectangle(-1, -1, -1, -1);
            // Example: controls at (Left 10, Top 20, width 30, height 40) and (50, 30, 20, 100)
            // give X 10, Y 20, Height 130 − 20 = 110 and Width 70 − 10 = 60.
            foreach (Control c in controls)
            {
                if (c.Left < area.X || area.X == -1)
                    area.X = c.Left;
                if (c.Top < area.Y || area.Y == -1)
                    area.Y = c.Top;
                // Height is measured from the current Y; a later control with a smaller top
                // changes Y without widening Height, so the bottom can be too small for unsorted
                // input.
                if (c.Bottom > area.Bottom || area.Height == -1)
                    area.Height = c.Bottom - area.Y;
                if (c.Right > area.Right || area.Width == -1)
                    area.Width = c.Right - area.X;
            }
            return area;
        }

        #endregion

        #region Закрытие формы

        /// <summary>
        /// Закрытие формы
        /// </summary>
        public void CloseForm()
        {
            // IsLocked is cleared first so a lock held by commands does not make
            // FormClosingHandler cancel this close; CloseForm(false, false) then asks for the
            // child-closing pass.
            IsLocked = false;
            CloseForm(false, false);
        }

        public void CloseFormThread()
        {
           
        }

        /// <summary>
        /// Закрытие формы
        /// </summary>
        /// <param name="acceptClose">Игнорирование отмены закрытия</param>
        /// <param name="closeByParent">Закрытие родительской формой</param>
        public void CloseForm(bool acceptClose, bool closeByParent)
        {
            // isClosing is true only when the close may still be cancelled; FormClosingHandler
            // uses it to decide whether child forms must be closed first.
            isClosing = !acceptClose;
            // Example: CloseForm() passes false and false, giving isClosing true; a parent closing
            // a child passes true and true, giving isClosing false and closeByParent true.
            this.closeByParent = closeByParent;
            Close();
        }
        public async void Close()
        {
            // A popup form pops only the top popup; it must therefore be the top of the popup
            // stack for this to close itself.
            if (this.IsPopup && PopupNavigation.Instance.PopupStack.Any())
            {
                await PopupNavigation.Instance.PopAsync();
            }
            else if (WorkflowFormsApp.MainNvigationPage.CurrentPage == this.Page)
            {
                // When this page is the only one in the navigation stack the whole application is
                // closed instead of popping, because popping the last page would leave no page to
                // show.
                if (WorkflowFormsApp.MainNvigationPage.Navigation.NavigationStack.Count == 1)
                {
                    application.Close();
                }
                else
                {
                    await WorkflowFormsApp.MainNvigationPage.PopAsync(); 
                }
            }
            else
                WorkflowFormsApp.MainNvigationPage.Navigation.RemovePage(this.Page);
            // FormClosed is raised after every branch, so FormClosedHandler runs (marks the form
            // closed, saves user data, removes help-desk listeners) even when the page was removed
            // without being current.
            OnFormClosed(new FormClosedEventArgs());
        }

        public void CloseFormThread(bool acceptClose, bool closeByParent)
        {
            // Returns at once; the close is queued through BeginInvoke and runs later on the
            // form's own thread.
            BeginInvoke(new Action(() =>
            {
                CloseForm(acceptClose, closeByParent);
            }));
        }

        #endregion

        #region Внутренние итерфейсы (в разработке)

        /// <summary>
        /// The explicit members in this region forward the IWorkflowForm and IPropertied members to
        /// the inherited Form members of the same name.
        /// </summary>
        void IWorkflowForm.Hide()
        {
            Hide();
        }

        event FormClosedEventHandler IWorkflowForm.FormClosed
        {
            add { this.FormClosed += value; }
            remove { this.FormClosed -= value; }
        }

        event EventHandler IWorkflowForm.Activated
        {
            add { base.Activated += value; }
            remove { base.Activated -= value; }
        }

        bool IWorkflowForm.IsActive
        {
            get
            {
                return this.IsActive;
            }
        }

        bool IWorkflowForm.Visible
        {
            get
            {
                return this.Visible;
            }
            set
            {
                this.Visible = value;
            }
        }

        bool IWorkflowForm.IsPopup
        {
            get
            {
                return this.IsPopup;
            }
        }
        string IPropertied.Name
        {
            get
            {
                return this.Name;
            }
        }

        #endregion

        #region Tooltip

        /// <summary>
        /// Добавить всплывающую подсказку ко всем управляющим элементам в форме
        /// </summary>
        /// <param name="control">Элемент управления (вложенные элементы обрабатываются рекурсивно)</param>
        public void AddControlToolTip(Control control, string hint)
        {
            // A literal backslash followed by r in the hint text becomes a carriage return; the
            // converted text is passed to children, where Replace finds nothing left to change, so
            // the whole subtree gets the same hint.
            string desc = hint.Replace("\\r", "\r");
            ToolTip.SetToolTip(control, desc);
            // Рекурсия на вложенные элементы управления
            foreach (Control c in control.Controls)
                this.AddControlToolTip(c, desc);
        }

        /// <summary>
        /// Добавить всплывающую подсказку (с точкой привязки) ко всем управляющим элементам в форме
        /// </summary>
        /// <param name="validation">Валидация контролов</param>
        /// <param name="control">Элемент управления (вложенные элементы обрабатываются рекурсивно)</param>
        public void AddControlToolTip(Control validation, Control control, string hint, ContentAlignment alignment)
        {
            string desc = hint.Replace("\\r", "\r");
            // The name of the form's ValidationType goes to ToolTip with every call, and nested
            // controls reuse the same validation control and alignment.
            ToolTip.SetToolTip(control, validation, desc, alignment, Enum.GetName(typeof(ValidationType), validationType));
            // Рекурсия на вложенные элементы управления
            foreach (Control c in control.Controls)
                this.AddControlToolTip(validation, c, desc, alignment);
        }

        public string GetControlToolTip(Control control)
        {
            // Reads the hint stored for this control only; nested controls are not consulted.
            return ToolTip.GetToolTip(control);
        }

        #endregion

        #region Set/Get

        public void CheckPropertyParameter(string propertyName, string parameterName,
            Dictionary<string, object> parameters)
        {
            // Throws only when the key is missing; a key present with a null value passes, leaving
            // conversion to the caller.
            if (!parameters.ContainsKey(parameterName))
                throw new Exception(string.Format(StringManager.GetLogString("form_property_parameter_not_found"), parameterName, propertyName));
        }

        public void SetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            // Each branch checks for Value, applies it, then raises PropertyChange with the
            // constant name, so a Title call made as "title" still reports "Title". Any unknown
            // name throws at the end.
            if (propertyName.Equals(WorkflowForm.TITLE_ELEMENT, StringComparison.OrdinalIgnoreCase))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                Text = ValueConverter.GetStringValue(parameters[WorkflowForm.VALUE_PARAMETER]);
                OnPropertyChange(WorkflowForm.TITLE_ELEMENT);
            }
            else if (propertyName.Equals(WorkflowForm.TOP_ELEMENT))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                Top = ValueConverter.GetIntValue(parameters[WorkflowForm.VALUE_PARAMETER]);
                OnPropertyChange(WorkflowForm.TOP_ELEMENT);
            }
            else if (propertyName.Equals(WorkflowForm.LEFT_ELEMENT))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                Left = ValueConverter.GetIntValue(parameters[WorkflowForm.VALUE_PARAMETER]);
                OnPropertyChange(WorkflowForm.LEFT_ELEMENT);
            }
            else if (propertyName.Equals(WorkflowForm.HEIGHT_ELEMENT))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                // Height here is the client area without the status bar, so the status-bar height
                // is added; for example Value 500 with a 30-pixel bar gives a client height of
                // 530.
                if(statusBar != null)
                    ClientSize = new Xamarin.Forms.Size(ClientSize.Width, ValueConverter.GetIntValue(parameters[WorkflowForm.VALUE_PARAMETER]) + statusBar.Height);
                else
                    ClientSize = new Xamarin.Forms.Size(ClientSize.Width, ValueConverter.GetIntValue(parameters[WorkflowForm.VALUE_PARAMETER]));
                OnPropertyChange(WorkflowForm.HEIGHT_ELEMENT);
                OnPropertyChange(WorkflowForm.TOTAL_HEIGHT_ELEMENT);
            }
            else if (propertyName.Equals(WorkflowForm.WIDTH_ELEMENT))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                // Width sets the client width as given, with no status-bar adjustment, and reports
                // both Width and TotalWidth.
                ClientSize = new Xamarin.Forms.Size(ValueConverter.GetIntValue(parameters[WorkflowForm.VALUE_PARAMETER]), ClientSize.Height);
                OnPropertyChange(WorkflowForm.WIDTH_ELEMENT);
                OnPropertyChange(WorkflowForm.TOTAL_WIDTH_ELEMENT);
            }
            else if (propertyName.Equals(WorkflowForm.TOTAL_HEIGHT_ELEMENT))
            {
                // TotalHeight sets the outer size directly, and both Height and TotalHeight are
                // reported because both depend on it.
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                Size = new Xamarin.Forms.Size(Size.Width, ValueConverter.GetIntValue(parameters[WorkflowForm.VALUE_PARAMETER]));
                OnPropertyChange(WorkflowForm.HEIGHT_ELEMENT);
                OnPropertyChange(WorkflowForm.TOTAL_HEIGHT_ELEMENT);
            }
            else if (propertyName.Equals(WorkflowForm.TOTAL_WIDTH_ELEMENT))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                Size = new Xamarin.Forms.Size(ValueConverter.GetIntValue(parameters[WorkflowForm.VALUE_PARAMETER]), Size.Height);
                OnPropertyChange(WorkflowForm.WIDTH_ELEMENT);
                OnPropertyChange(WorkflowForm.TOTAL_WIDTH_ELEMENT);
            }
            else if (propertyName.Equals(WorkflowForm.AUTO_SCROLL_ELEMENT))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                AutoScroll = ValueConverter.GetBoolValue(parameters[WorkflowForm.VALUE_PARAMETER]);
                OnPropertyChange(WorkflowForm.AUTO_SCROLL_ELEMENT);
            }
            else if (propertyName.Equals(FONT_STYLE_ELEMENT))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                // The value must name a declared font style; GetFont throws for an unknown name
                // before Font is assigned, so a bad name leaves the font unchanged.
                Font = GetFont(ValueConverter.GetStringValue(parameters[WorkflowForm.VALUE_PARAMETER])).Font;
                OnPropertyChange(WorkflowForm.FONT_STYLE_ELEMENT);
            }
            else if (propertyName.Equals(WorkflowForm.FORE_COLOR_ELEMENT))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                // Accepts a declared colour name or a hex string that TryGetColor parses and
                // caches.
                ForeColor = GetColor(ValueConverter.GetStringValue(parameters[WorkflowForm.VALUE_PARAMETER]));
                OnPropertyChange(WorkflowForm.FORE_COLOR_ELEMENT);
            }
            else if (propertyName.Equals(WorkflowForm.BACK_COLOR_ELEMENT))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                BackColor = GetColor(ValueConverter.GetStringValue(parameters[WorkflowForm.VALUE_PARAMETER]));
                OnPropertyChange(WorkflowForm.BACK_COLOR_ELEMENT);
            }
            else if (propertyName.Equals(IS_BISY_PROPERTY))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                // IsBisy and IsBusy feed the same setter, so the waiting indicator treats calls
                // under either name as the same sender.
                IsBusy = ValueConverter.GetBoolValue(parameters[WorkflowForm.VALUE_PARAMETER]);
                OnPropertyChange(IS_BISY_PROPERTY);
            }
            else if (propertyName.Equals(IS_BUSY_PROPERTY))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                IsBusy = ValueConverter.GetBoolValue(parameters[WorkflowForm.VALUE_PARAMETER]);
                OnPropertyChange(IS_BUSY_PROPERTY);
            }
            else if (propertyName.Equals(DATE_TIME_NOW_PROPERTY))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                // UpdateDateTimeNow raises DateTimeNowChanged before this PropertyChange
                // notification.
                UpdateDateTimeNow(ValueConverter.GetDateTimeValue(parameters[WorkflowForm.VALUE_PARAMETER]));
                OnPropertyChange(DATE_TIME_NOW_PROPERTY);
            }
            else if (propertyName.Equals(REFRESH_DATE_TIME_NOW_PROPERTY))
            {
                // No Value is needed: the current local time is taken, and subscribers see
                // DateTimeNow, not RefreshDateTimeNow, as the changed property.
                UpdateDateTimeNow(DateTime.Now);
                OnPropertyChange(DATE_TIME_NOW_PROPERTY);
            }
            else if (propertyName.Equals(HELP_DESK_ISSUE_ADD_PROPERTY, StringComparison.OrdinalIgnoreCase))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                // IssueAddButton and IssueListButton store the flag even with no status bar; the
                // property setters apply it to the buttons when a bar exists.
                IssueAddVisible = ValueConverter.GetBoolValue(parameters[WorkflowForm.VALUE_PARAMETER]);
                OnPropertyChange(HELP_DESK_ISSUE_ADD_PROPERTY);
            }
            else if (propertyName.Equals(HELP_DESK_ISSUE_LIST_PROPERTY, StringComparison.OrdinalIgnoreCase))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                IssueListVisible = ValueConverter.GetBoolValue(parameters[WorkflowForm.VALUE_PARAMETER]);
                OnPropertyChange(HELP_DESK_ISSUE_LIST_PROPERTY);
            }
            else if (propertyName.Equals("FormChanged", StringComparison.OrdinalIgnoreCase))
            {
                CheckPropertyParameter(propertyName, WorkflowForm.VALUE_PARAMETER, parameters);
                // Setting true marks the form changed without adding any control to
                // changedControls, so ChangedObjects stays empty.
                if (ValueConverter.GetBoolValue(parameters[WorkflowForm.VALUE_PARAMETER]))
                    SetChanged(true);
                else if (isChanged)
                {
                    // Clearing resets every changed control through its own ValueChanged property;
                    // each reset removes the control from changedControls through
                    // ControlPropertyChangeHandler, which then clears the form flag.
                    HashSet<IControl> controls = new HashSet<IControl>(changedControls);
                    Dictionary<string, object> property = new Dictionary<string, object>();
                    property[WorkflowForm.VALUE_PARAMETER] = false;
                    foreach (IControl c in controls)
                        c.SetProperty("ValueChanged", property);
                    // With no changed controls there are no callbacks to clear the flag, so it is
                    // cleared directly.
                    if (controls.Count == 0)
                        SetChanged(false);
                }
            }
            else if (propertyName.Equals(ENABLE_WAITING_ANIMATION_PROPERTY))
            {
                // Turning the animation off only stops new shows; senders already counted are
                // still removed by later hides, because HideAnimatedCommandForm does not check
                // this flag.
                this.EnableWaitingAnimation = ValueConverter.GetBoolValue(parameters[WorkflowForm.VALUE_PARAMETER]);
                OnPropertyChange(ENABLE_WAITING_ANIMATION_PROPERTY);
            }
            else throw new Exception(string.Format(StringManager.GetLogString("form_set_property_not_exists"), propertyName));
        }

        public object GetProperty(string propertyName, Dictionary<string, object> parameters)
        {
            object result;
            // Matching is exact case for every name, including those SetProperty accepts in any
            // case; an unknown name throws.
            switch (propertyName)
            {
                case TITLE_ELEMENT:
                    result = Text;
                    break;
                case TOP_ELEMENT:
                    result = Top;
                    break;
                case NAME_ELEMENT:
                    result = Name;
                    break;

                case LEFT_ELEMENT:
                    result = Left;
                    break;
                case HEIGHT_ELEMENT:
                    // Height and TotalHeight both read the page height, so on this platform they
                    // return the same value.
                    result = (int)FormPage.Height;
                    break;
                case WIDTH_ELEMENT:
                    result = (int)FormPage.Width;
                    break;
                case TOTAL_HEIGHT_ELEMENT:
                    result = (int)FormPage.Height;
                    break;
                case TOTAL_WIDTH_ELEMENT:
                    result = (int)FormPage.Width;
                    break;
                case AUTO_SCROLL_ELEMENT:
                    result = AutoScroll;
                    break;
                case FONT_STYLE_ELEMENT:
                    // Returns the style name whose font equals the current font, or null when no
                    // declared style uses it.
                    result = GetFontName(Font);
                    break;
                case FORE_COLOR_ELEMENT:
                    // Colours are reported by name; a colour never declared nor cached by
                    // TryGetColor returns null.
                    result = GetColorName(ForeColor);
                    break;
                case BACK_COLOR_ELEMENT:
                    result = GetColorName(BackColor);
                    break;
                case STATUS_BAR_ELEMENT:
                    // StatusBar reports only whether a bar exists, not its text or state.
                    result = statusBar != null;
                    break;
                case DIAG_MESSAGE_ELEMENT:
                    result = this.showDiagMessage;
                    break;
                case IS_BISY_PROPERTY:
                    result = IsBusy;
                    break;
                case IS_BUSY_PROPERTY:
                    result = IsBusy;
                    break;
                case OPACITY_ELEMENT:
                    result = Opacity;
                    break;
                case DATE_TIME_NOW_PROPERTY:
                    // Returns the stored value, not the current clock time.
                    result = dateTimeNow;
                    break;
                case WorkflowForm.HELP_DESK_ISSUE_ADD_PROPERTY:
                    result = IssueAddVisible;
                    break;
                case WorkflowForm.HELP_DESK_ISSUE_LIST_PROPERTY:
                    result = IssueListVisible;
                    break;
                case WorkflowForm.HELP_DESK_ISSUE_COUNT_PROPERTY:
                    result = IssueCount;
                    break;
                case "FormChanged":
                    result = isChanged;
                    break;
                case "IsActive":
                    result = IsActive;
                    break;
                case ENABLE_WAITING_ANIMATION_PROPERTY:
                    result = this.EnableWaitingAnimation;
                    break;
                case CHANGED_OBJECTS_PROPERTY:
                    // Example: changed controls named A and B give "A, B", in the set's
                    // enumeration order; no changes give an empty string.
                    result = string.Join(", ", changedControls.Select(c => c.Name).ToArray());
                    break;
                case CHECKING_FIRED_PROPERTY:
                    // CheckingFired is the only property here that reads the parameters
                    // dictionary, to take an optional group name.
                    result = GetChecking(parameters);
                    break;
                case LOAD_MODE:
                    result = LoadMode;
                    break;
                default: throw new Exception(string.Format(StringManager.GetLogString("form_get_property_not_exists"), propertyName));
            }
            return result;
        }

        /// <summary>
        /// A non-empty group name in Value returns whether that group has fired checks; an empty or
        /// absent name returns the form-wide result.
        /// </summary>
        private object GetChecking(Dictionary<string, object> parameters)
        {
            if (parameters.ContainsKey(VALUE_PARAMETER)) //Временное решение с параметрами
            {
                string groupName = ValueConverter.GetStringValue(parameters[VALUE_PARAMETER]);
                // Example: group "G" with count 2 returns true; an unknown group returns false
                // even when other groups have fired checks.
                if (!string.IsNullOrEmpty(groupName))
                    return firedCheckingCountByGroupDictionary.ContainsKey(groupName) ? firedCheckingCountByGroupDictionary[groupName] > 0 : false;

            }
            return firedCheckingCount > 0;
        }

        #endregion

        #region Получение параметров

        /// <summary>
        /// Получить описание параметра формы по имени
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IParameter TryGetParameter(string name)
        {
            IParameter parameter = null;

            // Same on-demand pattern as commands; ReassignParameters relies on the null return to
            // know when to add a new parameter.
            if (parameters.ContainsKey(name))
                return parameters[name];
            else if (!this.IsInitialized)
                parameter = this.formInitializer.TryLoadParameter(name);

            if (parameter != null && !parameter.IsInitialized)
                this.formInitializer.InitializeParameter(parameter, name);

            return parameter;
        }

        public IParameter GetParameter(string name)
        {
            IParameter parameter = TryGetParameter(name);
            if (parameter != null)
                return parameter;
            throw new Exception(string.Format(StringManager.GetLogString("form_parameter_not_found"), name));
        }

        /// <summary>
        /// Выполнение входа в аккаунт
        /// </summary>
        /// <param name="userName"></param>
        /// <param name="password"></param>
        /// <param name="longToken"></param>
        public async Task LogonAsUser(string userName, string password, bool longToken, bool remember)
        {
            // The user's form data is loaded right after logon so per-table settings apply to
            // forms opened next; a time-zone failure is ignored so logon still succeeds.
            await EngineConnection.LogonAsUser(userName, password, longToken, remember);
            await UserFormInfoData.Instance.LoadUserFormData();

            try
            {
                await TimeZoneHelper.InitializeUserTimeZoneInfo(userName);
            }
            catch
            { }


            // Raised even when the time-zone step failed, and through the static event it notifies
            // subscribers of every form.
            OnLoginChanged();
        }

        #endregion

        #region Дополнительная работа с формой

        /// <summary>
        /// Получить родительскую форму для данной
        /// </summary>
        /// <returns></returns>
        public IWorkflowForm GetParentForm()
        {
            // Returns this form itself for a root form, never null.
            return parentForm;
        }

        /// <summary>
        /// Добавить новую дочернюю форму
        /// </summary>
        /// <param name="form"></param>
        public void AddChildForm(IWorkflowForm form)
        {
            // Set semantics: adding the same form twice keeps one entry, and one RemoveChildForm
            // call removes it.
            childForms.Add(form);
        }

        /// <summary>
        /// Удалить дочернюю форму
        /// </summary>
        /// <param name="form"></param>
        public void RemoveChildForm(IWorkflowForm form)
        {
            childForms.Remove(form);
        }

        /// <summary>
        /// Отобразить новую форму
        /// </summary>
        /// <param name="parentForm"></param>
        /// <param name="path"></param>
        /// <param name="isModal"></param>
        /// <param name="parameters"></param>
        /// <param name="scaleFactor"></param>
        /// <param name="showWithoutFocus"></param>
        /// <param name="isPopup"></param>
        /// <param name="isThread"></param>
        /// <returns></returns>
        public async Task<IWorkflowForm> ShowForm(IWorkflowForm parentForm, string path, bool isModal,
            Dictionary<string, object> parameters, float scaleFactor, bool showWithoutFocus, bool isPopup, bool isThread)
        {
            // In debug mode the source download is awaited before the form is loaded. Relative
            // paths are resolved against this form's directory through GetPath, and this form is
            // passed to TryLoadForm along with the given parent.
            if (this.IsDebugMode)
                await Application.SourceFileDownload(true);
            return await this.application.TryLoadForm(parentForm, GetPath(path), isModal, this, parameters, scaleFactor,
                   showWithoutFocus, isPopup, isThread);
        }

        /// <summary>
        /// Получить путь к файлу относительно текущего пути
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public string GetPath(string path)
        {
            // Backslashes become the platform separator before the check, so paths written in the
            // XML on Windows resolve on mobile.
            path = path.Replace('\\', Path.DirectorySeparatorChar);
            // Rooted paths and anything FileLoader does not treat as a file path, such as resource
            // URIs, are returned unchanged.
            if (Path.IsPathRooted(path) || !FileLoader.IsFilePath(path))
                return path;
            // Example: base "/data/forms/" and "sub/child.xml" give "/data/forms/sub/child.xml";
            // no separator is inserted, so the base must keep its trailing one.
            return GetPath() + path;
        }
        /// <summary>
        /// Заново назначить параметрам переданные значения
        /// </summary>
        /// <param name="parameters"></param>
        public void ReassignParameters(Dictionary<string, object> parameters)
        {
            // Names the form does not declare are added as new parameters instead of being
            // rejected.
            foreach (string name in parameters.Keys)
            {
                // Before initialization ends, TryGetParameter may load and initialize a parameter
                // declared in the XML, so such a name is set rather than added anew.
                IParameter parameter = TryGetParameter(name);
                if (parameter != null)
                    parameter.SetValue(parameters[name]);
                else
                    this.parameters[name] = new Parameter(this, name, parameters[name]);
            }
        }

        /// <summary>
        /// Заново назначить параметрам переданные значения через Invoke
        /// </summary>
        /// <param name="parameters"></param>
        public void ReassignParametersThread(Dictionary<string, object> parameters)
        {
            // Queues ReassignParameters on the form's thread and returns at once.
            BeginInvoke( new Action(() => 
            {
                ReassignParameters(parameters);
            }));
        }

        /// <summary>
        /// Вывод формы на всеобщее обозрение
        /// </summary>
        /// <param name="isModal"></param>
        public async void Show(bool isModal)
        {
            // Modal shows go through ShowDialog, which disposes the form once Show finishes; as
            // this method is async void, callers cannot await either path.
            if (isModal)
                ShowDialog();
            else
                await Show();
        }

        public async void Activate()
        {
            // A non-popup form is pushed onto the main navigation page again; a popup only becomes
            // the active form.
            if (!this.IsPopup)
            {
               await this.FormPage.PushAsync(WorkflowFormsApp.MainNvigationPage);
            }
            Form.ActiveForm = this;
            OnActivated(new EventArgs());
        }

        /// <summary>
        /// LoadSettings runs before the page is pushed, so all XML objects exist when the page
        /// appears; data is fetched only afterwards in OnShown.
        /// </summary>
        public async Task Show()
        {
            if (!this.IsLoaded)
                this.LoadSettings();

            // The one-millisecond delay yields once before navigation so the loading indicator can
            // be drawn.
            await Task.Delay(1);
            await this.FormPage.PushAsync(WorkflowFormsApp.MainNvigationPage);
            // ActiveForm is updated after navigation and before OnShown starts loading data.
            Form.ActiveForm = this;
            await OnShown(new EventArgs());
        }

        /// <summary>
        /// The form is disposed as soon as Show finishes, which is after the page is pushed and
        /// loaded, not after the user closes it.
        /// </summary>
        public async void ShowDialog()
        {
            await Show();
            Dispose();
        }

        protected void OnBeforeShown()
        {
            if (BeforeShown != null)
                BeforeShown(this, null);
        }

        private async Task LoadModeZero(FormOnLoadQueue loadQueue)
        {
            // Each PostInit is awaited before the next begins, so groups and their members load
            // strictly in queue order.
            List<List<IGetDataConnection>> queue = loadQueue.GetListQueue();

            foreach (List<IGetDataConnection> groupQueue in queue)
                foreach (IGetDataConnection it in groupQueue)
                    await it.PostInit();
        }

        private async Task LoadModeOne(FormOnLoadQueue loadQueue)
        {
            List<List<IGetDataConnection>> queue = loadQueue.GetListQueue();

            foreach (List<IGetDataConnection> groupQueue in queue)
            {
                // A new DataLoaderQueue per group: primary connections register themselves and
                // load together in one Load call, and only after it finishes do the other
                // connections of the group post-initialize.
                DataLoaderQueue loaderQueue = new DataLoaderQueue();
                foreach (IGetDataConnection it in groupQueue)
                    if (it is PrimaryGetDataConnection)
                        (it as PrimaryGetDataConnection).AddToQueue(loaderQueue);

                await loaderQueue.Load();
                foreach (IGetDataConnection it in groupQueue)
                    if (!(it is PrimaryGetDataConnection))
                        await it.PostInit();

            }
        }

        private async Task LoadModeTwo(FormOnLoadQueue loadQueue)
        {
            // All PostInit tasks start together and WhenAll waits for every one; if any fail, the
            // awaited call throws after all of them have finished.
            await Task.WhenAll(loadQueue.GetSmartQueue(IsDebugMode).Select(x => x.PostInit()));
        }

        /// <summary>
        /// LoadMode 0 posts every data connection one by one in queue order; 1 batches primary
        /// connections of each group into one DataLoaderQueue before posting the others; 2 posts
        /// the whole smart queue at once. Any other value loads no data but still raises
        /// BeforeShown.
        /// </summary>
        private async Task LoadWithLoadMode(EventArgs e, FormOnLoadQueue loadQueue)
        {
            try
            {
                if (this.LoadMode == 0)
                {
                    await LoadModeZero(loadQueue);
                }
                else if (this.LoadMode == 1)
                {
                    await LoadModeOne(loadQueue);
                }
                else if (this.LoadMode == 2)
                {
                    await LoadModeTwo(loadQueue);
                    loadQueue.ClearOut();
                }

                FormObjects.DebugTimeChecker.Start("com+OnBeforeShown");
                // BeforeShown fires only after data has loaded, and not at all when loading
                // throws.
                OnBeforeShown();
                FormObjects.DebugTimeChecker.Check("com+OnBeforeShown");
            }
            catch (Exception ec)
            {
                // The smart queue is cleared on failure too, so a failed load in mode 2 leaves no
                // queued entries behind.
                if(this.LoadMode == 2) loadQueue.ClearOut();
                // isLoaded is set before closing so waiting-animation and status logic treat the
                // failed form as finished.
                isLoaded = true;
                // The error animation and hint go to the parent form's status bar, which is this
                // form's own for a root form.
                parentForm.SetAnimation(AnimationType.Error);
                parentForm.SetHint(StringManager.GetSysString("commands_completed_with_errors"), ec);
                this.Close();
                // Rethrowing with "throw ec" resets the stack trace to this line.
                throw ec;
            }
        }

        /// <summary>
        /// Событие возникающее после загрузки формы
        /// </summary>
        /// <param name="e"></param>
        protected async Task OnShown(EventArgs e)
        {
            //загрузка версии сборки
            try
            {
                 // The engine version request is only a warm-up; any failure is ignored so it
                 // cannot block loading.
                 await this.WorkflowEngineClient.GetInformation("EngineAssemblyVersionLong");
            }
            catch (Exception)
            {
            }

            // The queue is built from the get data connections only; set and access-point
            // connections are not posted during showing.
            FormOnLoadQueue loadQueue = new FormOnLoadQueue(this.dataConnections);
            await LoadWithLoadMode(e, loadQueue);
            // isLoaded is set only after loading succeeds; a failure is rethrown from
            // LoadWithLoadMode and skips both this line and Loaded.
            isLoaded = true;
            OnLoaded();
        }

        /// <summary>
        /// Флаг, указывающий на то, что форма полностью загружена
        /// </summary>
        public bool IsLoaded { get { return isLoaded; } }

        /// <summary>
        /// Флаг, указывающий на то, что форма закрыта
        /// </summary>
        public bool IsClosed
        {
            get
            {
                return this.isClosed;
            }
        }

        public bool IsShowDiagMessage
        {
            get
            {
                return this.showDiagMessage;
            }
        }

        /// <summary>
        /// Отображение окна анимации загрузки
        /// </summary>
        /// <param name="sender"></param>
        public void ShowAnimatedCommandForm(object sender)
        {
            if (this.EnableWaitingAnimation)
            {
                // Before initialization the animation is always allowed; after it, only an active
                // form shows it.
                if (this.IsActive && this.IsInitialized || !this.IsInitialized)
                {
                    // A sender is added even when the indicator is already up, so each show needs
                    // its own hide.
                    animationSenders.Add(sender);

                    if (animationSenders.Count == 1)
                    {
                        // The status bar text and work animation are set only on the first sender,
                        // so nested shows do not overwrite later status messages.
                        base.ShowActivityIndicator();
                        if (this.statusBar != null)
                        {
                            this.statusBar.Text = StringManager.GetSysString("loading");
                            this.statusBar.SetAnimation(AnimationType.Work);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Скрытие окна анимации загрузки
        /// </summary>
        /// <param name="sender"></param>
        public void HideAnimatedCommandForm(object sender)
        {
            // Guards against a hide without a matching show, which would otherwise try to remove
            // from an empty list.
            if (animationSenders.Count == 0)
                return;

            // List.Remove drops only the first matching entry, so a sender added twice needs two
            // hides, and a sender never added leaves the count as it was.
            animationSenders.Remove(sender);

            // Example: two commands show (count 2) and one hides (count 1), so the indicator
            // stays; the second hide brings the count to 0 and hides it.
            if (animationSenders.Count == 0)
            {
                base.HideActivityIndicator();
                if (this.statusBar != null)
                {
                    // A locked status-bar animation keeps its text and icon once; the lock is
                    // released after that single skip.
                    if (!statusBar.LockAnimation)
                    {
                        this.statusBar.Text = string.Empty;
                        this.statusBar.SetAnimation(AnimationType.Done);
                        this.statusBar.SetHint(StringManager.GetSysString("data_refresh_success"));
                    }
                    statusBar.LockAnimation = false;
                }
            }
        }

        /// <summary>
        /// Form attributes come first; a parameter with the same name as an attribute is left out.
        /// </summary>
        public Dictionary<string, object> GetAttrbiutesAndParametersValues()
        {
            Dictionary<string, object> valuesByNames = new Dictionary<string, object>();
            Dictionary<string, object> defaultParameters = new Dictionary<string, object>();
            // Every name in FORM_ATTRIBUTES is read through GetProperty with an empty parameter
            // set, so each of those names must be one that GetProperty accepts.
            foreach (string att in FORM_ATTRIBUTES)
                valuesByNames.Add(att, GetProperty(att, defaultParameters));
            foreach (IParameter par in parameters.Values)
                if (!valuesByNames.ContainsKey(par.GetName()))
                    valuesByNames.Add(par.GetName(), par.GetValue());
            return valuesByNames;
        }

        public List<IParameter> GetParameters()
        {
            // Returns a new list, so callers can change it without touching the form's dictionary;
            // the parameter objects themselves are shared.
            List<IParameter> list = new List<IParameter>();
            foreach (IParameter par in parameters.Values)
            {
                list.Add(par);
            }
            return list;
        }

        public void MakeActive()
        {
            // Makes the form visible, then runs Activate, which pushes a non-popup page again and
            // sets it as the active form.
            this.Visible = true;
            Activate();
        }

        public void MakeActiveThread()
        {
            BeginInvoke(new Action(MakeActive));
        }

        public void ShowContextMenu(IContextMenu contextMenu)
        {
            // The localized cancel text is passed to the menu's Show along with this form.
            contextMenu.GetContextMenu().Show(this, StringManager.GetSysString("cancel"));
        }

        public bool FormInvokeRequired
        {
            get
            {
                return InvokeRequired;
            }
        }

        public void MethodInvoke(Delegate method, object[] parameters)
        {
            try
            {
                // An ObjectDisposedException from invoking on a disposed form is swallowed, so
                // late callbacks after a close do nothing; any other exception propagates.
                Invoke(method, parameters);
            }
            catch (ObjectDisposedException)
            {
            }
        }

        public string GetAssemblyVersion()
        {
            Version version = ReleaseVersion.Version;
            // Only Major and Minor appear, joined by a dot; GetAssemblyVersionLong adds Build and
            // Revision.
            return string.Format("{0}.{1}", version.Major, version.Minor);
        }

        public string GetAssemblyVersionLong()
        {
            Version version = ReleaseVersion.Version;
            return string.Format("{0}.{1}.{2}.{3}", version.Major, version.Minor, version.Build, version.Revision);
        }

        public DateTime AssemblyDateTime { get { return ReleaseVersion.Date; } }

        public WorkflowFormsAppParameters AppParameters
        {
            get
            {
                return WorkflowFormsApp.AppParameters;
            }
        }

        public bool IsDebugMode
        {
            get
            {
                return AppParameters.IsDebugMode;
            }
        }

        public string DebugPath
        {
            get
            {
                // Falls back to the application's temp directory when no debug path is configured.
                return (AppParameters.DebugPath == null) ? WorkflowFormsApp.AppTempDirectoryPath : AppParameters.DebugPath;
            }
        }

        public string SplashIcon
        {
            get
            {
                return "";
            }
        }

        private void OnClipboardChanged()
        {
            if (ClipboardChanged != null)
                ClipboardChanged(this, null);
        }

        private void OnDateTimeNowChanged()
        {
            if (DateTimeNowChanged != null)
                DateTimeNowChanged(this, null);
        }

        /// <summary>
        /// Setting IsBusy true twice adds this form twice as a sender, so it then takes two false
        /// settings to hide the indicator.
        /// </summary>
        public bool IsBusy
        {
            get
            {
                return this.isBusy;
            }

            set
            {
                // Setting false when nothing is pending returns early in HideAnimatedCommandForm,
                // so an extra false is harmless.
                this.isBusy = value;
                if (this.isBusy)
                    ShowAnimatedCommandForm(this);
                else
                    HideAnimatedCommandForm(this);
            }
        }

        /// <summary>
        /// Текущая дата и время на форме (нерелевантно при использовании кэширования на стороне клиента)
        /// </summary>
        public DateTime DateTimeNow
        {
            get
            {
                return this.dateTimeNow;
            }
        }

        private void SetDateTimeNow(DateTime now)
        {
            // SpecifyKind relabels the value as Local without converting it, so a UTC input keeps
            // its clock time.
            this.dateTimeNow = DateTime.SpecifyKind(now, DateTimeKind.Local);
        }

        private void UpdateDateTimeNow(DateTime now)
        {
            SetDateTimeNow(now);
            OnDateTimeNowChanged();
        }

        public Bitmap PrintWindow()
        {
            return null;
        }

        public List<UserColumnInfo> GetUserTableColumnInfo(string tableName)
        {
            // Looks up saved settings by this form's Name and the table name; returns null when
            // the user has no saved form, no tables or no matching table.
            UserFormInfo userForm = UserFormInfoData.Instance.GetUserFormInfo(Name);
            if (userForm != null && userForm.TablesInfo != null)
            {
                UserTableInfo table = userForm.TablesInfo.Find(table => table.Name == tableName);
                if (table != null)
                    return table.ColumnsInfo;
            }
            return null;
        }

        public string GetUserTableFilterInfo(string tableName)
        {
            // Same lookup as GetUserTableColumnInfo, returning the saved filter text of the table
            // instead of its columns.
            UserFormInfo userForm = UserFormInfoData.Instance.GetUserFormInfo(Name);
            if (userForm != null && userForm.TablesInfo != null)
            {
                UserTableInfo table = userForm.TablesInfo.Find(table => table.Name == tableName);
                if (table != null)
                    return table.FilterInfo;
            }
            return null;
        }

        public string GetUserTableSortInfo(string tableName)
        {
            UserFormInfo userForm = UserFormInfoData.Instance.GetUserFormInfo(Name);
            if (userForm != null && userForm.TablesInfo != null)
            {
                UserTableInfo table = userForm.TablesInfo.Find(table => table.Name == tableName);
                if (table != null)
                    return table.SortInfo;
            }
            return null;
        }

        public void UpdateUserTableInfo(string tableName, List<UserColumnInfo> columnsInfo, string filterInfo, string sortInfo)
        {
            // Settings are stored under this form's Name, which InitForm reads from the XML;
            // FormClosedHandler calls SaveUserFormData for the same Name on the first close.
            UserFormInfoData.Instance.UpdateUserFormData(Name, tableName, columnsInfo, filterInfo, sortInfo);
        }
        #region Сбор информации для диагностики загрузки данных
        /// <summary>
        /// Counts can drop below zero if removals outnumber additions; a group not yet seen is
        /// added only on addition.
        /// </summary>
        private void UpdateFiredCheckingCount(bool isAddition, string groupName)
        {
            // Example: two additions in group "G" and one removal give a form count of 1 and "G"
            // at 1; a removal for a group not yet seen lowers only the form count.
            firedCheckingCount = firedCheckingCount + (isAddition ? 1 : -1);
            if (!string.IsNullOrEmpty(groupName))
            {
                if (firedCheckingCountByGroupDictionary.ContainsKey(groupName))
                    firedCheckingCountByGroupDictionary[groupName] = firedCheckingCountByGroupDictionary[groupName] + (isAddition ? 1 : -1);
                else if (isAddition)
                    firedCheckingCountByGroupDictionary.Add(groupName, 1);
            }
            // No notifications are sent during initialization; LoadSettings raises a single
            // CheckingFired change when it ends.
            if (IsInitialized)
                OnPropertyChange(CHECKING_FIRED_PROPERTY);
        }
        #endregion

        #region Класс ответственный за зависимости данных

        /// <summary>
        /// Зависимости
        /// </summary>
        public HashSet<IDependable> dependencies { get; set; } = new HashSet<IDependable>();
        /// <summary>
        /// Flattens only one level: each direct dependency's dependencies are added, not theirs in
        /// turn.
        /// </summary>
        public HashSet<IDependable> GetAllDependencies()
        {
            // With no direct dependencies the form's own set is returned, not a copy.
            if (dependencies.Count == 0)
            {
                return dependencies;
            }
            HashSet<IDependable> allDependencies = new HashSet<IDependable>();
            // Example: the form depends on A, A on B and B on C; the result is {A, B}, and C is
            // not reached.
            foreach (IDependable dep in dependencies)
            {
                allDependencies.UnionWith(dep.Dependencies);
            }
            allDependencies.UnionWith(dependencies);
            return allDependencies;
        }
        public HashSet<IDependable> Dependencies
        {
            get { return this.dependencies; }
        }

        /// <summary>
        /// Генератор изменения
        /// </summary>
        public ChangeFactory ChangeFactory { get; } = new ChangeFactory();

        public int LoadMode { get; }

        public void SetDependencies(HashSet<IDependable> depend)
        {
            // Adds to the set, so earlier dependencies stay and duplicates collapse.
            dependencies.UnionWith(depend);
        }

        public HashSet<IDependable> GetDataBinding(string property, string additionalName = null)
        {
            return null;
        }

        public void SetAnimation(AnimationType type)
        {
            // This and the status-bar helpers below do nothing when the form has no status bar.
            statusBar?.SetAnimation(type);
        }

        public IWorkflowFormsApp Application { get { return application; } }

        /// <summary>
        /// In debug mode the exception message replaces the friendly text, so developers see the
        /// real cause.
        /// </summary>
        public void SetHint(string text, Exception e = null)
        {
            if (this.IsDebugMode && e != null)
            {
                statusBar?.SetHint(e.Message);
                return;
            }
            statusBar?.SetHint(text);
        }

        public void SetLockAnimation(AnimationType type)
        {
            statusBar?.SetLockAnimation(type);
        }

        public void SetLockFormAnimation()
        {
            statusBar?.SetLockFormAnimation();
        }

        public void UnLockFormAnimation()
        {
            statusBar?.UnLockFormAnimation();
        }

        public void SetLockHint(string text, Exception e = null)
        {
            statusBar?.SetLockHint(text);
        }

        public AnimationType CurrentAnimationType
        {
            get
            {
                // Returns AnimationType.Empty when there is no status bar.
                if(this.statusBar != null)
                {
                    return this.statusBar.GetAnimationType();
                }
                return AnimationType.Empty;
            }
        }
        /// <summary>
        /// Set by AddLockPanel and RemoveLockPanel and cleared by CloseForm(); FormClosingHandler
        /// cancels any close while it is true.
        /// </summary>
        public bool IsLocked { get; set; }
        #endregion

        #region Вспомогательные функции
        /// <summary>
        /// Property names exported by GetAttrbiutesAndParametersValues; parameters with these names
        /// are left out of that result.
        /// </summary>
        private static string[] FORM_ATTRIBUTES = new string[]
        {
            "Name",
            "Title",
            "Top",
            "Left",
            "Height",
            "Width",
            "TotalHeight",
            "TotalWidth",
            "AutoScroll",
            "FontStyle",
            "ForeColor",
            "BackColor",
            "StatusBar",
            "IsBusy",
            "IsBisy",
            "EnableWaitingAnimation",
            "IssueAddButton",
            "IssueListButton",
            "IssueCount",
        };

        private static Regex colorCheckRegex = new Regex("#[0-9,a-f]{2}[0-9,a-f]{2}[0-9,a-f]{2}", RegexOptions.IgnoreCase);

        public bool CheckAnimationSenders()
        {
            // True while any show is still waiting for its hide.
            return animationSenders.Count > 0;
        }
        /// <summary>
        /// Every locking command is recorded by Guid, but the panel is created only for the first
        /// one; later calls only add their Guid.
        /// </summary>
        public void AddLockPanel(Guid guid)
        {
            lockingCommands.Add(guid);
            if (IsLocked) 
                return;
            // IsLocked is set before the panel is built, so a close attempted meanwhile is already
            // cancelled.
            IsLocked = true;
            
            TransparentPanel panel = new TransparentPanel();
            // The panel is sized to the form page's current height and width, so a later resize
            // does not change it.
            panel.Height = (int)GetProperty(HEIGHT_ELEMENT, new Dictionary<string, object>());
            panel.Width = (int)GetProperty(WIDTH_ELEMENT, new Dictionary<string, object>());
            this.Controls.Add(panel);
            // The panel is focused and moved to the top of the z-order, above the form's other
            // controls.
            panel.Focus();
            panel.BringToFront();

            SetLockFormAnimation();
        }

        /// <summary>
        /// The lock is removed only when no locking Guid is left; one command finishing while
        /// another still holds the form keeps the panel in place.
        /// </summary>
        public void RemoveLockPanel(Guid guid)
        {
            if (this.lockingCommands.Contains(guid))
            {
                this.lockingCommands.Remove(guid);
            }
            TransparentPanel panel = GetTransparentPanel();
            // With no panel and no child controls there is nothing to remove, and the lock state
            // is left as it is.
            if (panel == null && this.Controls.Count == 0)
            {
                return;
            }
            // Example: commands A and B lock; A finishes and one Guid is left, so the panel stays;
            // B finishes, none is left, the panel is removed and IsLocked becomes false.
            if (this.lockingCommands.Count > 0)
            {
                return;
            }
            IsLocked = false;
            this.Controls.Remove(panel);
            panel?.Dispose();
            this.lockingCommands.Clear();
            UnLockFormAnimation();
        }

        /// <summary>
        /// Throws if no TransparentPanel is present, so it may only be called while the form is
        /// locked.
        /// </summary>
        public void ToggleLockPanel(bool hide = false)
        {
            if (hide)
            {
                GetTransparentPanel().HideTextPanel();
            }
            else
            {
                GetTransparentPanel().InitializePanelWithText();
            }
        }

        private TransparentPanel GetTransparentPanel()
        {
            // Returns the first TransparentPanel among the form's direct children; nested
            // containers are not searched.
            foreach (Control control in this.Controls)
            {
                if (control is TransparentPanel)
                {
                    return control as TransparentPanel;
                }
            }
            return null;
        }
        #endregion
        #region Классы для загрузки данных, инициализирующие необходимые элементы управления классами
        /// <summary>
        /// Reads the included XML document and builds the form's objects. Each kind is created
        /// first and initialized later, so lookups made during initialization can pull in objects
        /// not yet reached in document order.
        /// </summary>
        private class WorkflowFormInitializer : AbstarctDependable, IWorkflowFormInitializer
        {
            /// <summary>
            /// The form being built; the initializer writes its private registries and fields
            /// directly.
            /// </summary>
            private readonly WorkflowForm form;
            /// <summary>
            /// Document produced by Includer from the form path; every Load and TryLoad method
            /// below reads from it.
            /// </summary>
            private readonly XmlDocument document;

            #region Константы

            #region Наиболее часто используемые параметры

            private const string APPEARANCE_ELEMENT = "Appearance";
            private const string AUTO_SCROLL_ELEMENT = "AutoScroll";
            private const string BACK_COLOR_ELEMENT = "BackColor";
            private const string FONT_STYLE_ELEMENT = "FontStyle";
            private const string FORE_COLOR_ELEMENT = "ForeColor";
            private const string HEIGHT_ELEMENT = "Height";
            private const string FORM_ELEMENT = "Form";
            private const string LEFT_ELEMENT = "Left";
            private const string TOP_ELEMENT = "Top";
            private const string WIDTH_ELEMENT = "Width";
            private const string ASSEMBLY_ELEMENT = "Assembly";
            private const string ASTERISK_FONT_STYLE_ELEMENT = "AsteriskFontStyle";
            private const string ASTERISK_FORE_COLOR_ELEMENT = "AsteriskForeColor";
            private const string DIAG_MESSAGE_ELEMENT = "DiagMessage";
            private const string FLAT_COLOR_ELEMENT = "FlatColor";
            private const string FLAT_WIDTH_ELEMENT = "FlatWidth";
            private const string OPACITY_ELEMENT = "Opacity";
            private const string TYPE_ELEMENT = "Type";
            private const string TOTAL_HEIGHT_ELEMENT = "TotalHeight";
            private const string TOTAL_WIDTH_ELEMENT = "TotalWidth";
            private const string TITLE_ELEMENT = "Title";
            private const string NAME_ELEMENT = "Name";
            private const string CONTEXT_MENU_ELEMENT = "ContextMenu";
            private const string CONTEXT_MENUS_ELEMENT = "ContextMenus";
            private const string CONDITIONS_ELEMENT = "Conditions";
            private const string CONDITION_ELEMENT = "Condition";
            private const string PARAMETER_ELEMENT = "Parameter";
            private const string LIST_CONTEXT_MENU_ELEMENT = "ListContextMenu";
            private const string MY_OBJECTS_ELEMENT = "MyObjects";
            private const string MY_OBJECT_ELEMENT = "MyObject";
            private const string PARAMETERS_ELEMENT = "Parameters";
            private const string CHECKINGS_ELEMENT = "Checkings";
            private const string CHECKING_ELEMENT = "Checking";
            private const string FONT_STYLES_ELEMENT = "FontStyles";
            private const string DATA_CONNECTIONS_ELEMENT = "DataConnections";
            private const string DATA_CONNECTION_ELEMENT = "DataConnection";
            private const string COMMANDS_ELEMENT = "Commands";
            private const string COMMAND_ELEMENT = "Command";
            private const string ENTITY_NAME_ATTRIBUTE = NAME_ELEMENT;
            private const string ENTITY_TYPE_ATTRIBUTE = TYPE_ELEMENT;
            private const string ENTITY_ASSEMBLY_ATTRIBUTE = ASSEMBLY_ELEMENT;
            private const string OBJECT_CHANGE_FORM_ATTRIBUTE = "ChangeForm";
            /// <summary>
            /// XML gives only the short type name, and these prefixes add the namespace. Example:
            /// Type "Button" with the controls prefix becomes "WorkflowForms.Controls.Button",
            /// looked up in the named assembly.
            /// </summary>
            private const string COMMANDS_ASSEMBLY_PREFIX = nameof(WorkflowForms) + "." + nameof(Commands) + ".";
            private const string DATA_CONNECTIONS_ASSEMBLY_PREFIX = nameof(WorkflowForms) + "." + nameof(DataConnections) + ".";
            private const string CONDITIONS_ASSEMBLY_PREFIX = nameof(WorkflowForms) + "." + nameof(Conditions) + ".";
            private const string OBJECTS_ASSEMBLY_PREFIX = nameof(WorkflowForms) + "." + nameof(Controls) + ".";
            #endregion

            #endregion

            #region vars from hell 

            /// <summary>
            /// For each kind, an init...Nodes map holds a name's XML node between creation and
            /// initialization, and an initializing... set holds objects whose Init is running; the
            /// node maps of parameters, commands, menus, controls and conditions are cleared after
            /// each full Load pass.
            /// </summary>
            private Dictionary<string, XmlNode> initDataConnectionNodes = new Dictionary<string, XmlNode>();
            private HashSet<IDataConnection> initializingDataConnections = new HashSet<IDataConnection>();
            /// <summary>
            /// Names of data connections already created; emptied by Deinitialize so the next load
            /// creates them again.
            /// </summary>
            private HashSet<string> loadedDataConnections = new HashSet<string>();
            private Dictionary<string, XmlNode> initParameterNodes = new Dictionary<string, XmlNode>();
            private HashSet<IParameter> initializingParameters = new HashSet<IParameter>();
            private Dictionary<string, XmlNode> initCommandNodes = new Dictionary<string, XmlNode>();
            private HashSet<ICommand> initializingCommands = new HashSet<ICommand>();
            private Dictionary<string, XmlNode> initContextMenuNodes = new Dictionary<string, XmlNode>();
            private HashSet<IContextMenu> initializingContextMenus = new HashSet<IContextMenu>();
            private Dictionary<string, XmlNode> initControlNodes = new Dictionary<string, XmlNode>();
            /// <summary>
            /// Holds each control's parent control and platform container between LoadControl and
            /// InitializeControl.
            /// </summary>
            private Dictionary<string, ControlData> initControlsData = new Dictionary<string, ControlData>();
            private HashSet<IControl> initializingControls = new HashSet<IControl>();
            private Dictionary<string, XmlNode> initConditionNodes = new Dictionary<string, XmlNode>();
            private HashSet<ICondition> initializingConditions = new HashSet<ICondition>();

            /// <summary>
            /// Index of every MyObject node by name, built by the first TryLoadControl and kept
            /// from then on; Deinitialize does not empty it.
            /// </summary>
            private Dictionary<string, XmlNode> xmlControls = new Dictionary<string, XmlNode>();
            #endregion
            /// <summary>
            /// Конструактор класса, отвечающего за загрузку экранной формы
            /// </summary>
            /// <param name="initializingForm"></param>
            /// <param name="path"></param>
            public WorkflowFormInitializer(WorkflowForm initializingForm, string path) : base()
            {
                this.form = initializingForm;
                // Includer builds the document from the given path with access to the form.
                Includer includer = new Includer(form, path);

                this.document = includer.Document; 
            }

            /// <summary>
            /// Colours and fonts come first because form attributes in InitForm refer to them by
            /// name, and parameters before InitForm because an attribute can be overridden by a
            /// same-named parameter.
            /// </summary>
            public void BasicInitialize(Dictionary<string, object> parameters)
            {
                LoadColors();
                LoadFonts();
                LoadBaseParameters(parameters);
                // CheckStartLocale runs before the text manager is created, so a StartLocale set
                // in the XML is applied first.
                CheckStartLocale();
                LoadTextManager();

                InitForm();
            }

            /// <summary>
            /// Order matters: data connections and parameters come before commands, menus and
            /// controls, which bind to them; conditions and checks come after the controls they
            /// read.
            /// </summary>
            public void Initialize()
            {
                FormObjects.DebugTimeChecker.Start("LoadDataConnections");
                LoadDataConnections();
                FormObjects.DebugTimeChecker.Check("LoadDataConnections");
                LoadParameters();

                FormObjects.DebugTimeChecker.Start("LoadCommands");
                LoadCommands();
                FormObjects.DebugTimeChecker.Check("LoadCommands");
                LoadContextMenus();

                FormObjects.DebugTimeChecker.Start("LoadControls");
                LoadControls();
                FormObjects.DebugTimeChecker.Check("LoadControls");
                FormObjects.DebugTimeChecker.Start("LoadConditions");
                LoadConditions();
                FormObjects.DebugTimeChecker.Check("LoadConditions");
                LoadAppropriations();
                LoadFormattings();
                LoadExecutions();
                LoadCheckings();

                FormObjects.DebugTimeChecker.Start("LoadFormProperties");
                LoadFormProperties();
                FormObjects.DebugTimeChecker.Check("LoadFormProperties");
            }
            /// <summary>
            /// Метод, вызывающий перезагрузку локализации
            /// </summary>
            public void ReloadLocale()
            {
                // Builds a new text manager with the current system culture; texts already shown
                // are not pushed to controls here.
                LoadTextManager();
            }

            /// <summary>
            /// Метод, очищающий основные поля формы, заставляя её вновь загрузиться
            /// </summary>
            public void Deinitialize()
            {
                {
                    // A copy of the child list is disposed after Clear, so disposing does not
                    // change the collection being iterated.
                    var list_copy = form.Controls.Cast<System.Windows.Forms.Control>().ToList();
                    form.Controls.Clear();
                    foreach (System.Windows.Forms.Control controlElement in list_copy)
                    {
                        controlElement.Dispose();
                    }
                }

                // loadedDataConnections is emptied so the next load creates data connections again
                // rather than treating their names as already done.
                loadedDataConnections.Clear();
                form.colors = null;
                form.fonts = null;
                form.parameters.Clear();
                form.dataConnections.Clear();
                form.accessPointDataConnections.Clear();
                form.setDataConnections.Clear();
                form.commands.Clear();
                form.contextMenus.Clear();
                form.controls.Clear();
                form.conditions.Clear();
                form.accessPoints.Clear();
                form.appropriations = null;
                form.formattings = null;
                form.executions = null;
                form.checkings = null;
            }

            #region Встроенные методы
            /// <summary>
            /// Метод, преобразующий имена типов и сборок в объекты Type
            /// </summary>
            /// <param name="node"></param>
            /// <param name="typeName"></param>
            /// <param name="assemblyName"></param>
            private void LoadTypeAssemblyNames(XmlNode node, out string typeName, out string assemblyName)
            {
                typeName = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, TYPE_ELEMENT);
                assemblyName = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, ASSEMBLY_ELEMENT);
            }

            private void LoadTextManager()
            {
                // Built from the form's XML path and the system culture at the time of the call.
                form.textManager = new LocalizedTextManager(form.xmlPath, StringManager.SystemCultureInfo);
            }

            private void CheckStartLocale()
            {
                // StartLocale can be a data binding; its string value must be a culture name
                // CultureInfo accepts, otherwise the constructor throws.
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT]["StartLocale"] != null)
                {
                    IDataBinding data = XmlParser.GetElementDataBinding(this, form, document[FORM_ELEMENT], new DataBindingProvider(), "StartLocale", "WFInitializer", this);
                    if (data != null)
                        form.application.SetLocale(new System.Globalization.CultureInfo(data.GetStringValue()));
                }
            }

            private void InitForm()
            {
                XmlNode node = document.SelectSingleNode(FORM_ELEMENT);

                if (node != null)
                {
                    // Name is mandatory: a missing one leaves Name empty and throws
                    // InvalidXmlException, which propagates out of the form constructor.
                    object nameObj = GetFormAttribute(node, NAME_ELEMENT);
                    if (nameObj != null)
                        form.Name = ValueConverter.GetStringValue(nameObj);
                    else
                    {
                        form.Name = string.Empty;
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_name_not_set"), NAME_ELEMENT, node.Name));
                    }

                    bool parameterFound = false;
                    object titleObj = GetFormAttribute(node, TITLE_ELEMENT, out parameterFound);
                    // Without a Title parameter the title comes from the localized text, and it is
                    // refreshed on each locale change.
                    if (!parameterFound)
                    {
                        string title = form.textManager.GetFormTitle();
                        form.LocaleChanged += FormLocaleChangedHandler;
                        if (title != null)
                            titleObj = title;
                    }
                    SetFormText(titleObj);

                    // Each attribute below follows one pattern: a same-named parameter wins over
                    // the XML attribute, a null value keeps the form default, and any conversion
                    // failure is rethrown as InvalidXmlException naming the attribute and the bad
                    // value.
                    object topObj = null;
                    try
                    {
                        topObj = GetFormAttribute(node, TOP_ELEMENT);
                        if (topObj != null)
                            form.Top = ValueConverter.GetIntValue(topObj);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(topObj), TOP_ELEMENT), ex);
                    }
                    object leftObj = null;
                    try
                    {
                        leftObj = GetFormAttribute(node, LEFT_ELEMENT);
                        if (leftObj != null)
                            form.Left = ValueConverter.GetIntValue(leftObj);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(leftObj), LEFT_ELEMENT), ex);
                    }
                    object heightObj = null;
                    try
                    {
                        heightObj = GetFormAttribute(node, HEIGHT_ELEMENT);

                        // Если высота не задана, используется высота экрана
                        form.ClientSize = new Xamarin.Forms.Size(form.ClientSize.Width, heightObj != null ? ValueConverter.GetIntValue(heightObj) : WorkflowFormsApp.ScreenSize.Height);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(heightObj), HEIGHT_ELEMENT), ex);
                    }
                    object widthObj = null;
                    try
                    {
                        widthObj = GetFormAttribute(node, WIDTH_ELEMENT);
                        // Width falls back to the screen width as Height falls back to the screen
                        // height; both set ClientSize before TotalHeight and TotalWidth, which
                        // then replace the outer size when given.
                        form.ClientSize = new Xamarin.Forms.Size(widthObj != null ? ValueConverter.GetIntValue(widthObj) : WorkflowFormsApp.ScreenSize.Width, form.ClientSize.Height);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(widthObj), WIDTH_ELEMENT), ex);
                    }
                    object totalHeightObj = null;
                    try
                    {
                        totalHeightObj = GetFormAttribute(node, TOTAL_HEIGHT_ELEMENT);
                        if (totalHeightObj != null)
                        {
                            form.Size = new Xamarin.Forms.Size(form.Size.Width, ValueConverter.GetIntValue(totalHeightObj));
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(totalHeightObj), TOTAL_HEIGHT_ELEMENT), ex);
                    }
                    object totalWidthObj = null;
                    try
                    {
                        totalWidthObj = GetFormAttribute(node, TOTAL_WIDTH_ELEMENT);
                        if (totalWidthObj != null)
                        {
                            form.Size = new Xamarin.Forms.Size(ValueConverter.GetIntValue(totalWidthObj), form.Size.Height);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(totalWidthObj), TOTAL_WIDTH_ELEMENT), ex);
                    }

                    object opacityObj = null;
                    try
                    {
                        opacityObj = GetFormAttribute(node, OPACITY_ELEMENT);
                        if (opacityObj != null)
                        {
                            form.Opacity = ValueConverter.GetDoubleValue(opacityObj);
                        }
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(opacityObj), OPACITY_ELEMENT), ex);
                    }
                    object autoScrollObj = null;
                    try
                    {
                        autoScrollObj = GetFormAttribute(node, AUTO_SCROLL_ELEMENT);
                        if (autoScrollObj != null)
                            form.AutoScroll = ValueConverter.GetBoolValue(autoScrollObj);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(autoScrollObj), AUTO_SCROLL_ELEMENT), ex);
                    }
                    object fontStyleObj = null;
                    try
                    {
                        fontStyleObj = GetFormAttribute(node, FONT_STYLE_ELEMENT);
                        if (fontStyleObj != null)
                            form.Font = form.GetFont(ValueConverter.GetStringValue(fontStyleObj)).Font;
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(fontStyleObj), FONT_STYLE_ELEMENT), ex);
                    }
                    object foreColorObj = null;
                    try
                    {
                        foreColorObj = GetFormAttribute(node, FORE_COLOR_ELEMENT);
                        if (foreColorObj != null)
                            form.ForeColor = form.GetColor(ValueConverter.GetStringValue(foreColorObj));
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(foreColorObj), FORE_COLOR_ELEMENT), ex);
                    }
                    object backColorObj = null;
                    try
                    {
                        backColorObj = GetFormAttribute(node, BACK_COLOR_ELEMENT);
                        if (backColorObj != null)
                            form.BackColor = form.GetColor(ValueConverter.GetStringValue(backColorObj));
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(backColorObj), BACK_COLOR_ELEMENT), ex);
                    }
                    // DiagMessage defaults to false; only an explicit value turns the diagnostic
                    // message box on.
                    form.showDiagMessage = false;
                    object diagMessageObj = null;
                    try
                    {
                        diagMessageObj = GetFormAttribute(node, DIAG_MESSAGE_ELEMENT);
                        if (diagMessageObj != null)
                            form.showDiagMessage = ValueConverter.GetBoolValue(diagMessageObj);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(diagMessageObj), DIAG_MESSAGE_ELEMENT), ex);
                    }

                    // Read straight from the XML attribute with a default of true; unlike the
                    // other attributes, a same-named parameter does not override it.
                    form.EnableWaitingAnimation = XmlParser.GetAttributeValue<bool>(form, node, string.Empty, ENABLE_WAITING_ANIMATION_PROPERTY, true);
                    object issueAddObj = null;
                    try
                    {
                        issueAddObj = GetFormAttribute(node, HELP_DESK_ISSUE_ADD_PROPERTY);
                        if (issueAddObj != null)
                            form.IssueAddVisible = ValueConverter.GetBoolValue(issueAddObj);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(issueAddObj), HELP_DESK_ISSUE_ADD_PROPERTY), ex);
                    }
                    object issueListObj = null;
                    try
                    {
                        issueListObj = GetFormAttribute(node, HELP_DESK_ISSUE_LIST_PROPERTY);
                        if (issueListObj != null)
                            form.IssueListVisible = ValueConverter.GetBoolValue(issueListObj);
                    }
                    catch (Exception ex)
                    {
                        throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(issueListObj), HELP_DESK_ISSUE_LIST_PROPERTY), ex);
                    }
                    // The status bar is made unless StatusBar is false; its help-desk buttons follow
                    // the issue flags read above.
                    if (ValueConverter.GetBoolValue(GetFormAttribute(node, STATUS_BAR_ELEMENT) ?? true))
                    {
                        form.statusBar = new StatusBar();
                        form.Controls.Add(form.statusBar);
                        form.HelpDeskAddListeners();
                        // The handler is called once by hand so the new bar shows the current
                        // issue count and button visibility at once.
                        form.IssueCountChangedHandler(form, EventArgs.Empty);
                    }

                    object validationType = GetFormAttribute(node, VALIDATION_TYPE_PROPERTY);
                    // A missing or unknown ValidationType means Asterisk; any other known type
                    // leaves validationFactory unset, so GetValidation would throw.
                    form.validationType = ValueConverter.TryGetEnumValue<ValidationType>(validationType, ValidationType.Asterisk);
                    if (form.validationType == ValidationType.Asterisk)
                    {
                        AsteriskValidationFactory asteriskValidationFactory = new AsteriskValidationFactory();
                        object asteriskFontStyleObj = null;
                        try
                        {
                            asteriskFontStyleObj = GetFormAttribute(node, ASTERISK_FONT_STYLE_ELEMENT);
                            // The asterisk font and colour fall back to the form's own font and
                            // fore colour, which are already set above.
                            asteriskValidationFactory.Font = asteriskFontStyleObj != null ? form.GetFont(ValueConverter.GetStringValue(asteriskFontStyleObj)).Font : form.Font;
                        }
                        catch (Exception ex)
                        {
                            throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(asteriskFontStyleObj), ASTERISK_FONT_STYLE_ELEMENT), ex);
                        }

                        object asteriskForeColorObj = null;
                        try
                        {
                            asteriskForeColorObj = GetFormAttribute(node, ASTERISK_FORE_COLOR_ELEMENT);
                            asteriskValidationFactory.ForeColor = asteriskForeColorObj != null ? form.GetColor(ValueConverter.GetStringValue(asteriskForeColorObj)) : form.ForeColor;
                        }
                        catch (Exception ex)
                        {
                            throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(asteriskForeColorObj), ASTERISK_FORE_COLOR_ELEMENT), ex);
                        }

                        form.validationFactory = asteriskValidationFactory;
                    }
                    else if (form.validationType == ValidationType.Flat)
                    {
                        // Flat width and colour are set only when given; otherwise the factory
                        // keeps its own defaults. The asterisk font applies to this factory too.
                        FlatValidationFactory flatValidationFactory = new FlatValidationFactory();
                        object flatWidthObj = null;
                        try
                        {
                            flatWidthObj = GetFormAttribute(node, FLAT_WIDTH_ELEMENT);
                            if (flatWidthObj != null)
                                flatValidationFactory.Width = ValueConverter.GetIntValue(flatWidthObj);
                        }
                        catch (Exception ex)
                        {
                            throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(flatWidthObj), FLAT_WIDTH_ELEMENT), ex);
                        }

                        object flatColorObj = null;
                        try
                        {
                            flatColorObj = GetFormAttribute(node, FLAT_COLOR_ELEMENT);
                            if (flatColorObj != null)
                                flatValidationFactory.BackColor = form.GetColor(ValueConverter.GetStringValue(flatColorObj));
                        }
                        catch (Exception ex)
                        {
                            throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(flatColorObj), FLAT_COLOR_ELEMENT), ex);
                        }

                        object asteriskFontStyleObj = null;
                        try
                        {
                            asteriskFontStyleObj = GetFormAttribute(node, ASTERISK_FONT_STYLE_ELEMENT);
                            flatValidationFactory.Font = asteriskFontStyleObj != null ? form.GetFont(ValueConverter.GetStringValue(asteriskFontStyleObj)).Font : form.Font;
                        }
                        catch (Exception ex)
                        {
                            throw new InvalidXmlException(string.Format(StringManager.GetLogString("form_attribute_set_error"), ValueConverter.GetStringValue(asteriskFontStyleObj), ASTERISK_FONT_STYLE_ELEMENT), ex);
                        }

                        form.validationFactory = flatValidationFactory;
                    }
                }
                else
                    throw new InvalidXmlException(StringManager.GetLogString("missing_root_tag"));
            }

            /// <summary>
            /// Метод, проверяющий, есть ли переменная со значением атрибута, с полным перебором переменных
            /// </summary>
            /// <param name="node"></param>
            /// <param name="name"></param>
            /// <returns></returns>
            private object GetFormAttribute(XmlNode node, string name)
            {
                // Parameters are checked first, so an input or XML parameter named like an
                // attribute overrides it; since the form is not initialized yet, TryGetParameter
                // can load and initialize an XML parameter of that name here.
                IParameter parameter = form.TryGetParameter(name);
                if (parameter != null)
                    return parameter.GetValue();
                else if (node.Attributes[name] != null)
                    return node.Attributes[name].Value;
                return null;
            }

            /// <summary>
            /// Метод, проверяющий, есть ли переменная со значением атрибута, с проверкой нахождения переменной
            /// </summary>
            /// <param name="node"></param>
            /// <param name="name"></param>
            /// <param name="parameterFound"></param>
            /// <returns></returns>
            private object GetFormAttribute(XmlNode node, string name, out bool parameterFound)
            {
                IParameter parameter = form.TryGetParameter(name);
                if (parameter != null)
                {
                    parameterFound = true;
                    // The change handler is attached to any parameter found this way; only Title
                    // uses this overload, so a parameter change updates the title.
                    parameter.Change += new EventHandler(FormTitleParameterChangeHandler);
                    return parameter.GetValue();
                }
                else
                {
                    parameterFound = false;
                    // Without a parameter, the raw attribute string is returned and converted by
                    // the caller.
                    if (node.Attributes[name] != null)
                        return node.Attributes[name].Value;
                    return null;
                }
            }

            /// <summary>
            /// Метод, установки заглавия формы
            /// </summary>
            /// <param name="title"></param>
            private void SetFormText(object title)
            {
                // The title always starts with the system name; a non-empty form title is added
                // after " - ".
                form.Text = StringManager.GetSysString("workflow_systems");

                if (title != null)
                {
                    string titleStr = ValueConverter.GetStringValue(title);

                    // Example: system text "S" and title "Orders" give "S - Orders"; an empty
                    // title leaves just "S".
                    if (!string.IsNullOrEmpty(titleStr))
                        form.Text += " - " + titleStr; 
                }
            }

            /// <summary>
            /// Обработчик события изменения локализации формы
            /// </summary>
            private void FormLocaleChangedHandler(object sender, EventArgs e)
            {
                // Re-reads the localized title; attached in InitForm only when no Title parameter
                // exists.
                SetFormText(form.textManager.GetFormTitle());
            }

            /// <summary>
            /// Обработчик события изменения параметра заглавия формы
            /// </summary>
            private void FormTitleParameterChangeHandler(object sender, EventArgs e)
            {
                // The sender is cast to the concrete Parameter class, not to IParameter.
                SetFormText(((Parameter)sender).GetValue());
            }
            #endregion
            #region Загрузка
            private void LoadColors()
            {
                // Each stage's progress text is shown only when a status bar exists; during
                // BasicInitialize the bar is created later in InitForm, so these texts are
                // dropped.
                form.SetStatus(StringManager.GetSysString("loading_colors"), string.Empty);
                form.colors = new Dictionary<string, Xamarin.Forms.Color>();

                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][APPEARANCE_ELEMENT] != null && document[FORM_ELEMENT][APPEARANCE_ELEMENT]["Colors"] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][APPEARANCE_ELEMENT]["Colors"].SelectNodes("Color"))
                    {
                        // A colour with no Alpha attribute gets alpha 0 and is fully transparent.
                        int alpha = 0, red = 0, green = 0, blue = 0;
                        // The colour name is required; a second colour with the same name throws
                        // from Add and stops the form from being built.
                        string name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, NAME_ELEMENT);
                        if (node.Attributes["Alpha"] != null)
                            alpha = Convert.ToInt16(node.Attributes["Alpha"].Value);
                        // Channels are parsed with Convert.ToInt16, so a non-numeric value throws
                        // FormatException and the load stops.
                        if (node.Attributes["Red"] != null)
                            red = Convert.ToInt16(node.Attributes["Red"].Value);
                        if (node.Attributes["Green"] != null)
                            green = Convert.ToInt16(node.Attributes["Green"].Value);
                        if (node.Attributes["Blue"] != null)
                            blue = Convert.ToInt16(node.Attributes["Blue"].Value);

                        // FromRgba takes these channel values as written, so the XML must use the
                        // range FromRgba expects for ints.
                        form.colors.Add(name, Xamarin.Forms.Color.FromRgba(red, green, blue, alpha));
                    }
                }
            }

            private void LoadFonts()
            {
                form.SetStatus(StringManager.GetSysString("loading_fonts"), string.Empty);
                form.fonts = new Dictionary<string, FontStyle>();

                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][APPEARANCE_ELEMENT] != null && document[FORM_ELEMENT][APPEARANCE_ELEMENT][FONT_STYLES_ELEMENT] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][APPEARANCE_ELEMENT][FONT_STYLES_ELEMENT].SelectNodes("FontStyle"))
                    {
                        FontStyle fontStyle = new FontStyle(node, form, form.scaleFactor);
                        // Keyed by the style's own Name; a duplicate name throws from Add.
                        form.fonts.Add(fontStyle.Name, fontStyle);
                    }
                }
            }



            private void LoadDataConnections()
            {
               form.SetStatus(StringManager.GetSysString("loading_data_connections"), string.Empty);
                
                /*создаем коллекцию XmlNode для последующей загрузки данных о DataConnections*/
                LoadDataConnectionsNodes();
                // All data connections are created before any is initialized, so Init can
                // reference others declared later in the XML.
                foreach (string dataConnectionName in initDataConnectionNodes.Keys)
                {
                    if (form.dataConnections.ContainsKey(dataConnectionName))
                    {
                        InitializeDataConnection(form.dataConnections[dataConnectionName], dataConnectionName);
                    }
                    else if (form.setDataConnections.ContainsKey(dataConnectionName))
                    {
                        InitializeDataConnection(form.setDataConnections[dataConnectionName], dataConnectionName);
                    }
                    else
                    {
                        // A name in neither the get nor the set dictionary is assumed to be an
                        // access-point connection; a connection of any other kind throws here.
                        InitializeDataConnection(form.accessPointDataConnections[dataConnectionName], dataConnectionName);
                    }
                }
                // The node map is cleared after the pass; later on-demand loads add their own
                // nodes again.
                initDataConnectionNodes.Clear();
            }

            /// <summary>
            /// Метод, собирающий словарь соответствий имени источника данных и его разметки
            /// </summary>
            private void LoadDataConnectionsNodes()
            {

                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][DATA_CONNECTIONS_ELEMENT] != null)
                {
                    // Only newly created connections are added: LoadDataConnection returns null
                    // for names already loaded, so a second call over the same XML adds nothing.
                    foreach (XmlNode node in document[FORM_ELEMENT][DATA_CONNECTIONS_ELEMENT].SelectNodes(DATA_CONNECTION_ELEMENT))
                    {
                        DataConnectionData data = LoadDataConnection(node);
                        if (data != null)
                        {
                            initDataConnectionNodes.Add(data.Name, node);
                        }
                    }
                }
            }

            /// <summary>
            /// Метод, загружающий DataConnection
            /// </summary>
            /// <param name="node"></param>
            /// <returns></returns>
            private DataConnectionData LoadDataConnection(XmlNode node)
            {
                try
                {
                    string name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, NAME_ELEMENT);
                    // loadedDataConnections stops the same name being created twice when the lazy
                    // and full loading paths both reach it.
                    if (!loadedDataConnections.Contains(name))
                    {
                        string typeName;
                        string assemblyName;
                        LoadTypeAssemblyNames(node, out typeName, out assemblyName);

                        // The type is resolved from the Assembly attribute plus the prefixed Type
                        // name and constructed with the form and node.
                        IDataConnection dataConnection = (IDataConnection)Activator.CreateInstance(AssemblyKeeper.GetTypeByAssembly(assemblyName, DATA_CONNECTIONS_ASSEMBLY_PREFIX + typeName), new object[] { form, node });
                        // The duplicate-name message is handed to Common.AddValueToDictionary for
                        // use when the name is already registered in that dictionary.
                        string message = StringManager.GetLogString("data_connection_declared_multiple_times");
                        if (dataConnection is IGetDataConnection)
                        {
                            IGetDataConnection getDataConnection = (IGetDataConnection)dataConnection;
                            Common.AddValueToDictionary(form.dataConnections, name, getDataConnection, message);
                        }
                        else if (dataConnection is ISetDataConnection)
                        {
                            ISetDataConnection setDataConnection = (ISetDataConnection)dataConnection;
                            Common.AddValueToDictionary(form.setDataConnections, name, setDataConnection, message);
                        }
                        else if (dataConnection is IAccessPointDataConnection)
                        {
                            IAccessPointDataConnection accessPointDataConnection = (IAccessPointDataConnection)dataConnection;
                            Common.AddValueToDictionary(form.accessPointDataConnections, name, accessPointDataConnection, message);
                        }
                        loadedDataConnections.Add(name);
                        return new DataConnectionData(dataConnection, name);
                    }
                    else return null;
                }
                catch (Exception e)
                {
                    // Any failure, including an unresolved type, becomes InvalidXmlException
                    // carrying the node's indented XML.
                    throw new InvalidXmlException(StringManager.GetLogString("data_connection_load_error") + Logger.IndentXml(node.OuterXml), e);
                }
            }
            /// <summary>
            /// Метод, загружающий и возвращающий точки доступа по переданному имени параметра
            /// </summary>
            /// <param name="name"></param>
            /// <returns></returns>
            public List<IAccessPointDataConnection> TryLoadAccessPointDataConnectionList(string name)
            {
                // Every access-point connection must be initialized to fill accessPoints, so a
                // lookup by name loads them all.
                LoadDataConnectionsNodes();
                foreach (string dataConnectionName in initDataConnectionNodes.Keys)
                {
                    if (form.accessPointDataConnections.ContainsKey(dataConnectionName))
                        InitializeDataConnection(form.accessPointDataConnections[dataConnectionName], dataConnectionName);
                }

                return form.accessPoints.ContainsKey(name) ? form.accessPoints[name] : null;
            }

            public IDataConnection TryLoadInitializedDataConnection(string name)
            {
                IDataConnection result = null;
                DataConnectionData dataConnectionData = null;
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][DATA_CONNECTIONS_ELEMENT] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][DATA_CONNECTIONS_ELEMENT].SelectNodes(DATA_CONNECTION_ELEMENT))
                    {
                        // Names match without regard to case here, while the dictionaries use
                        // exact case.
                        if (node.Attributes[NAME_ELEMENT] != null && name.Equals(node.Attributes[NAME_ELEMENT].Value, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                dataConnectionData = LoadDataConnection(node);
                                if (dataConnectionData != null)
                                {
                                    // LoadDataConnection returns null for a name already loaded,
                                    // so Add here only runs for a connection created in this call.
                                    initDataConnectionNodes.Add(dataConnectionData.Name, node);
                                }
                                // так как разметка коррелирующая с классом
                                break;
                            }
                            catch (Exception exception)
                            {
                                // This reports a condition load error although it concerns a data
                                // connection.
                                throw new InvalidXmlException(StringManager.GetLogString("condition_load_error") + Logger.IndentXml(node.OuterXml), exception);
                            }
                        }
                    }
                }

                // When no node matched or the connection already existed, null is returned; a
                // newly created one is initialized before it is returned.
                if (dataConnectionData != null)
                    result = dataConnectionData.DataConnection;
                else return null;

                if (!result.IsInitialized)
                    InitializeDataConnection(result, name);

                return result;
            }

            /// <summary>
            /// Инициализация IDataConnection
            /// </summary>
            /// <param name="dataConnection"></param>
            /// <param name="dataConnectionName"></param>
            public void InitializeDataConnection(IDataConnection dataConnection, string dataConnectionName)
            {
                // The in-progress set blocks re-entry when a connection's Init leads back to
                // itself; such a recursive lookup receives the connection uninitialized.
                if (!initializingDataConnections.Contains(dataConnection))
                {
                    if (!dataConnection.IsInitialized)
                    {
                        initializingDataConnections.Add(dataConnection);
                        try
                        {
                            // The node must be in initDataConnectionNodes under that exact name; a
                            // missing entry throws KeyNotFoundException, which is wrapped with the
                            // connection name.
                            dataConnection.Init(initDataConnectionNodes[dataConnectionName], form);
                            if (dataConnection is IAccessPointDataConnection)
                                InitializeAccessPointDataConnection((IAccessPointDataConnection)dataConnection);
                        }
                        catch (Exception e)
                        {
                            throw new Exception(string.Format(StringManager.GetLogString("data_connection_init_error"), dataConnectionName), e);
                        }
                        initializingDataConnections.Remove(dataConnection);
                        // Changes collected during Init are sent to the form first, then the
                        // factory is cleared so the next object starts empty.
                        dataConnection.SendPropertiesChanges(form);
                        form.ChangeFactory.Clear();
                        dataConnection.OnChange();
                    }
                }
            }

            private void InitializeAccessPointDataConnection(IAccessPointDataConnection dataConnection)
            {
                // Each access-point name maps to every connection serving it, and the Contains
                // check lists a connection once per point. Example: connections X and Y both
                // serving "Edit" give accessPoints["Edit"] = [X, Y], and
                // GetAccessPointValue("Edit") then throws unless a connection name is given.
                foreach (string accessPointName in dataConnection.GetAccessPointsList())
                {
                    if (form.accessPoints.ContainsKey(accessPointName))
                    {
                        List<IAccessPointDataConnection> dataConnections = form.accessPoints[accessPointName];
                        if (!dataConnections.Contains(dataConnection))
                            dataConnections.Add(dataConnection);
                    }
                    else form.accessPoints.Add(accessPointName, new List<IAccessPointDataConnection>() { dataConnection });
                }
                // The form forwards each connection's access-point changes through its own
                // AccessPointChange event.
                dataConnection.AccessPointChange += form.AccessPointChangeHandler;
            }
            
            /// <summary>
            /// Метод загрузки начальных параметров
            /// </summary>
            /// <param name="setParameters"></param>
            private void LoadBaseParameters(Dictionary<string, object> setParameters)
            {
                // Input parameters are registered before the XML is read, so XML parameters with
                // the same name are skipped and the caller's values take priority.
                form.parameters = new Dictionary<string, IParameter>();
                // Each input value is wrapped in a Parameter built from its name and value,
                // without an XML node.
                foreach (string parameterName in setParameters.Keys)
                {
                    form.parameters.Add(parameterName, new Parameter(form, parameterName, setParameters[parameterName]));
                }
            }

            private void LoadParameters()
            {
                form.SetStatus( StringManager.GetSysString("loading_parameters"), string.Empty);

                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][PARAMETERS_ELEMENT] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][PARAMETERS_ELEMENT].SelectNodes(PARAMETER_ELEMENT))
                    {
                        // LoadParameter returns null for names already registered, including input
                        // parameters, so those XML entries are neither created nor initialized.
                        ParameterData data = LoadParameter(node);
                        if (data != null)
                        {
                            initParameterNodes.Add(data.GetName(), node);
                        }
                    }
                }
                foreach (string name in initParameterNodes.Keys)
                {
                    // Parameters loaded earlier on demand are already initialized and are skipped
                    // inside InitializeParameter.
                    InitializeParameter(form.parameters[name], name);
                }
                initParameterNodes.Clear();
            }

            /// <summary>
            /// Метод загрузки текущего параметра
            /// </summary>
            /// <param name="node"></param>
            /// <returns></returns>
            private ParameterData LoadParameter(XmlNode node)
            {
                try
                {
                    string name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, NAME_ELEMENT);
                    if (!form.parameters.ContainsKey(name))
                    {
                        // The parameter is built from its XML node and registered at once, before
                        // Init, so other objects can find it by name during initialization.
                        IParameter parameter = new Parameter(form, node);
                        form.parameters.Add(name, parameter);
                        return new ParameterData(parameter, name);
                    }
                    else return null;
                }
                catch (Exception e)
                {
                    throw new InvalidXmlException(StringManager.GetLogString("form_parameter_load_error") + Logger.IndentXml(node.OuterXml), e);
                }
            }

            public IParameter TryLoadParameter(string name)
            {
                ParameterData data = null;
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][PARAMETERS_ELEMENT] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][PARAMETERS_ELEMENT].SelectNodes(PARAMETER_ELEMENT))
                    {
                        if (node.Attributes[NAME_ELEMENT] != null && name.Equals(node.Attributes[NAME_ELEMENT].Value, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                data = LoadParameter(node);
                                // If the parameter was already loaded, LoadParameter returns null
                                // and this line throws, which turns into an InvalidXmlException.
                                initParameterNodes.Add(data.GetName(), node);
                                // так как разметка коррелирующая с классом
                                break;
                            }
                            catch (Exception e)
                            {
                                throw new InvalidXmlException(StringManager.GetLogString("form_menu_parameter_load_error") + Logger.IndentXml(node.OuterXml), e);
                            }
                        }
                    }
                }

                return data != null ? data.GetParameter() : null;
            }

            public void InitializeParameter(IParameter parameter, string name)
            {
                if (!initializingParameters.Contains(parameter))
                {
                    if (!parameter.IsInitialized)
                    {
                        initializingParameters.Add(parameter);
                        try
                        {
                            // Unlike the other kinds, parameters receive the initializer itself
                            // and a new DataBindingProvider in Init.
                            parameter.Init(this, initParameterNodes[name], form, new DataBindingProvider());
                        }
                        catch (Exception e)
                        {
                            throw new Exception(string.Format(StringManager.GetLogString("form_parameter_init_error"), form.Name), e);
                        }
                        initializingParameters.Remove(parameter);
                        // No property changes are sent for parameters; the change factory is only
                        // cleared before OnChange.
                        form.ChangeFactory.Clear();
                        parameter.OnChange();
                    }
                }
            }

            private void LoadCommands()
            {
                form.SetStatus(StringManager.GetSysString("loading_commands"), string.Empty);
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][COMMANDS_ELEMENT] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][COMMANDS_ELEMENT].SelectNodes(COMMAND_ELEMENT))
                    {
                        CommandData data = LoadCommand(node);
                        if (data != null)
                        {
                            initCommandNodes.Add(data.GetName(), node);
                        }
                    }
                }
                foreach (string name in initCommandNodes.Keys)
                {
                    // Commands pulled in earlier on demand are already initialized and skipped
                    // inside InitializeCommand.
                    InitializeCommand(form.commands[name], name);
                }
                initCommandNodes.Clear();
            }

            private CommandData LoadCommand(XmlNode node)
            {
                try
                {
                    string name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, NAME_ELEMENT);
                    string typeName;
                    string assemblyName;
                    LoadTypeAssemblyNames(node, out typeName, out assemblyName);
                    // Type and Assembly are read before the duplicate check, so a duplicate entry
                    // with missing type attributes still raises an error.
                    if (!form.commands.ContainsKey(name))
                    {
                        // Commands are built with their parameterless constructor and get their
                        // node and form only in Init.
                        ICommand command = (ICommand)Activator.CreateInstance(AssemblyKeeper.GetTypeByAssembly(assemblyName, COMMANDS_ASSEMBLY_PREFIX + typeName));
                        form.commands.Add(name, command);
                        return new CommandData(command, name);
                    }
                    else return null;

                }
                catch (Exception e)
                {
                    throw new InvalidXmlException(StringManager.GetLogString("command_load_error") + Logger.IndentXml(node.OuterXml), e);
                }
            }

            public ICommand TryLoadCommand(string name)
            {
                CommandData data = null;
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][COMMANDS_ELEMENT] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][COMMANDS_ELEMENT].SelectNodes(COMMAND_ELEMENT))
                    {
                        if (node.Attributes[NAME_ELEMENT] != null && name.Equals(node.Attributes[NAME_ELEMENT].Value, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                data = LoadCommand(node);
                                initCommandNodes.Add(data.GetName(), node);
                                // так как разметка коррелирующая с классом
                                break;
                            }
                            catch (Exception e)
                            {
                                throw new InvalidXmlException(StringManager.GetLogString("command_load_error") + Logger.IndentXml(node.OuterXml), e);
                            }
                        }
                    }
                }

                return data != null ? data.GetCommand() : null;
            }

            public void InitializeCommand(ICommand command, string name)
            {
                if (!initializingCommands.Contains(command))
                {
                    if (!command.IsInitialized)
                    {
                        initializingCommands.Add(command);
                        try
                        {
                            // Commands neither send property changes nor clear the change factory
                            // after Init.
                            command.Init(initCommandNodes[name], form);
                        }
                        catch (Exception e)
                        {
                            throw new Exception(string.Format(StringManager.GetLogString("command_init_error"), form.Name), e);
                        }
                        initializingCommands.Remove(command);
                    }
                }
            }

            private void LoadContextMenus()
            {
                form.SetStatus(StringManager.GetSysString("loading_context_menus"), string.Empty);
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][CONTEXT_MENUS_ELEMENT] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][CONTEXT_MENUS_ELEMENT].SelectNodes(CONTEXT_MENU_ELEMENT))
                    {
                        ContextMenuData data = LoadContextMenu(node);
                        if (data != null)
                        {
                            initContextMenuNodes.Add(data.GetName(), node);
                        }
                    }
                }
                foreach (string name in initContextMenuNodes.Keys)
                {
                    InitializeContextMenu(form.contextMenus[name], name);
                }
                initContextMenuNodes.Clear();
            }

            private ContextMenuData LoadContextMenu(XmlNode node)
            {
                try
                {
                    string name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, NAME_ELEMENT);
                    string type = XmlParser.GetAttributeValue<string>(form, node, string.Empty, TYPE_ELEMENT, null);
                    if (!form.contextMenus.ContainsKey(name))
                    {
                        IContextMenu contextMenu = null;
                        // Type is optional and compared ignoring case; a missing Type gives a
                        // plain ContextMenu. Example: "listcontextmenu" builds a ListContextMenu,
                        // while an unknown type such as "Other" throws unknown_context_menu_type.
                        if (type != null)
                        {
                            if (type.Equals("LinkContextMenu", StringComparison.OrdinalIgnoreCase))
                            {
                                contextMenu = new LinkContextMenu(form, node);
                            }
                            else if (type.Equals("FileContextMenu", StringComparison.OrdinalIgnoreCase))
                            {
                                contextMenu = new FileContextMenu(form, node);
                            }
                            else if (type.Equals(LIST_CONTEXT_MENU_ELEMENT, StringComparison.OrdinalIgnoreCase))
                            {
                                contextMenu = new ListContextMenu(form, node);
                            }
                            else if (type.Equals(CONTEXT_MENU_ELEMENT, StringComparison.OrdinalIgnoreCase))
                            {
                                contextMenu = new ContextMenu(form, node);
                            }
                            else throw new InvalidXmlException(string.Format(StringManager.GetLogString("unknown_context_menu_type"), type, Logger.IndentXml(node.OuterXml)));
                        }
                        else
                        {
                            contextMenu = new ContextMenu(form, node);
                        }
                        form.contextMenus.Add(name, contextMenu);
                        return new ContextMenuData(contextMenu, name);
                    }
                    else return null;

                }
                catch (Exception e)
                {
                    throw new InvalidXmlException(StringManager.GetLogString("context_menu_load_error") + Logger.IndentXml(node.OuterXml), e);
                }
            }

            public IContextMenu TryLoadContextMenu(string name)
            {
                ContextMenuData data = null;
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][CONTEXT_MENUS_ELEMENT] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][CONTEXT_MENUS_ELEMENT].SelectNodes(CONTEXT_MENU_ELEMENT))
                    {
                        if (node.Attributes[NAME_ELEMENT] != null && name.Equals(node.Attributes[NAME_ELEMENT].Value, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                data = LoadContextMenu(node);
                                initContextMenuNodes.Add(data.GetName(), node);
                                // так как разметка коррелирующая с классом
                                break;
                            }
                            catch (Exception e)
                            {
                                throw new InvalidXmlException(StringManager.GetLogString("context_menu_load_error") + Logger.IndentXml(node.OuterXml), e);
                            }
                        }
                    }
                }

                return data != null ? data.GetContextMenu() : null;
            }

            public void InitializeContextMenu(IContextMenu contextMenu, string name)
            {
                if (!initializingContextMenus.Contains(contextMenu))
                {
                    if (!contextMenu.IsInitialized)
                    {
                        initializingContextMenus.Add(contextMenu);
                        try
                        {
                            contextMenu.Init(initContextMenuNodes[name], form);
                        }
                        catch (Exception e)
                        {
                            throw new Exception(string.Format(StringManager.GetLogString("context_menu_init_error"), form.Name), e);
                        }
                        initializingContextMenus.Remove(contextMenu);
                        contextMenu.SendPropertiesChanges(form);
                        form.ChangeFactory.Clear();
                        contextMenu.OnChange();
                    }
                }
            }
            

            private void LoadControls()
            {
                form.SetStatus(StringManager.GetSysString("loading_objects"), string.Empty);
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][MY_OBJECTS_ELEMENT] != null)
                {
                    // GetElementsByTagName also finds nested objects, and parents are loaded first
                    // so a child can find its parent.
                    foreach (XmlNode node in document[FORM_ELEMENT][MY_OBJECTS_ELEMENT].GetElementsByTagName(MY_OBJECT_ELEMENT))
                    {
                        ControlData data = LoadControl(node);
                        // The second check skips names already collected, so a node and parent
                        // recorded first are kept.
                        if (data != null && !initControlsData.ContainsKey(data.Name))
                        {
                            initControlNodes.Add(data.Name, node);
                            initControlsData.Add(data.Name, data);
                        }
                    }
                }
                // Initialization follows collection order; a control pulled in earlier by a lookup
                // is already initialized and skipped.
                foreach (string name in initControlNodes.Keys)
                    InitializeControl(form.controls[name], name);
                initControlsData.Clear();
                initControlNodes.Clear();
            }

            private ControlData LoadControl(XmlNode node)
            {
                try
                {
                    string name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, NAME_ELEMENT);
                    string typeName;
                    string assemblyName;
                    LoadTypeAssemblyNames(node, out typeName, out assemblyName);
                    if (!form.controls.ContainsKey(name))
                    {
                        Type type = AssemblyKeeper.GetTypeByAssembly(assemblyName, OBJECTS_ASSEMBLY_PREFIX + typeName);
                        // The parent lookup below can create and initialize the parent control on
                        // demand when it is not loaded yet.
                        IControl parentControl = null;
                        // A MyObject nested inside a named MyObject uses that object's control as
                        // its parent; otherwise it is placed on the form.
                        if (node.ParentNode.Attributes[NAME_ELEMENT] != null)
                            parentControl = form.TryGetControl(node.ParentNode.Attributes[NAME_ELEMENT].Value);
                        Control parentWindowsControl = null;
                        if (parentControl != null)
                            parentWindowsControl = parentControl.GetWindowsControl;
                        if (parentWindowsControl == null)
                            parentWindowsControl = form;

                        IControl control = null;
                        if (!form.controls.ContainsKey(name))
                        {
                            control = (IControl)Activator.CreateInstance(type, new object[] { form, node });
                            form.controls.Add(name, control);
                            // Each control's check events update the form-wide and per-group fired
                            // counts with the control's group name.
                            control.CheckingRemoved += (sender, e) => form.UpdateFiredCheckingCount(false, e.GroupName);
                            control.CheckingAdded += (sender, e) => form.UpdateFiredCheckingCount(true, e.GroupName);
                        }
                        else control = form.controls[name];

                        // ChangeForm defaults to true; only an explicit value other than "True"
                        // keeps the control out of the form-changed tracking.
                        control.ChangeForm = node.Attributes[OBJECT_CHANGE_FORM_ATTRIBUTE] == null || node.Attributes[OBJECT_CHANGE_FORM_ATTRIBUTE].Value.Equals("True", StringComparison.OrdinalIgnoreCase);
                        if (control.ChangeForm)
                            form.AddChangeFormControl(control);
                        return new ControlData(control, name, parentControl, parentWindowsControl);
                    }
                    else return null;
                }
                catch (Exception e)
                {
                    throw new InvalidXmlException(StringManager.GetLogString("object_data_load_error") + Logger.IndentXml(node.OuterXml), e);
                }
            }

            public IControl TryLoadControl(string name)
            {
                

                // The name-to-node index is built once; a duplicate object name throws at that
                // point.
                if (this.xmlControls.Count == 0)
                {
                    foreach (XmlNode node in this.document.SelectNodes("Form/MyObjects//MyObject"))
                    { 
                        if (this.xmlControls.ContainsKey(node.Attributes[WorkflowForm.NAME_ELEMENT].Value))
                        {
                            throw new Exception(string.Format(StringManager.GetLogString("object_already_added"), node.Attributes[WorkflowForm.NAME_ELEMENT].Value));
                        }

                        this.xmlControls.Add(node.Attributes[WorkflowForm.NAME_ELEMENT].Value, node);
                    }
                }

                XmlNode xmlNode = null;

                // The index lookup is case-sensitive, unlike the other TryLoad methods, which
                // compare names ignoring case.
                if (this.xmlControls.ContainsKey(name))
                {
                    xmlNode = this.xmlControls[name];
                }

                else
                {
                    return null;
                }



                ControlData data = null;

                if (xmlNode.Attributes[NAME_ELEMENT] != null && name.Equals(xmlNode.Attributes[NAME_ELEMENT].Value, StringComparison.OrdinalIgnoreCase))
                {
                    try
                    {
                        data = LoadControl(xmlNode);

                        // A name already collected is not added again, so the node and parent data
                        // from the first load are kept.
                        if (!initControlsData.ContainsKey(data.Name) )
                        {
                            initControlsData.Add(data.Name, data);
                            initControlNodes.Add(data.Name, xmlNode);

                        }
                    }

                    catch (Exception exception)
                    {
                        throw new InvalidXmlException(StringManager.GetLogString("object_load_error") + Logger.IndentXml(xmlNode.OuterXml), exception);
                    }
                }

                else
                {
                    throw new InvalidXmlException(String.Format(StringManager.GetLogString("element_not_found"), name, Logger.IndentXml(xmlNode.OuterXml)));
                }

                if (data != null)
                {
                    return data.Control;
                }

                else
                {
                    return null;
                }
            }

            public void InitializeControl(IControl control, string name)
            {
                if (!initializingControls.Contains(control))
                {
                    if (!control.IsInitialized)
                    {
                        initializingControls.Add(control);
                        try
                        {
                            // The parent control and platform container recorded in LoadControl
                            // are passed, so the control attaches to its parent.
                            control.Init(initControlNodes[name], form, initControlsData[name].ParentControl, initControlsData[name].ParentWindowsControl);
                        }
                        catch (Exception e)
                        {
                            throw new Exception(string.Format(StringManager.GetLogString("object_init_error"), name), e);
                        }
                        initializingControls.Remove(control);
                        control.SendPropertiesChanges(form);
                        form.ChangeFactory.Clear();
                        control.OnChange();
                        // The control is marked unchanged after its initial values are applied, so
                        // loading does not mark the form as changed.
                        control.SetChanged(false);
                    }
                }
            }

            private void LoadConditions()
            {
                form.SetStatus(StringManager.GetSysString("loading_conditions"), string.Empty);
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][CONDITIONS_ELEMENT] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][CONDITIONS_ELEMENT].SelectNodes(CONDITION_ELEMENT))
                    {
                        ConditionData data = LoadCondition(node);
                        if (data != null)
                        {
                            initConditionNodes.Add(data.GetName(), node);
                        }
                    }
                }
                foreach (string name in initConditionNodes.Keys)
                {
                    InitializeCondition(form.conditions[name], name);
                }
                initConditionNodes.Clear();
            }

            private ConditionData LoadCondition(XmlNode node)
            {
                try
                {
                    string name = XmlParser.GetRequiredAttributeValue<string>(form, node, string.Empty, NAME_ELEMENT);
                    string typeName;
                    string assemblyName;
                    LoadTypeAssemblyNames(node, out typeName, out assemblyName);
                    if (!form.conditions.ContainsKey(name))
                    {
                        // Conditions are constructed with the form and node, like data connections
                        // and controls; commands are not.
                        ICondition condition = (ICondition)Activator.CreateInstance(AssemblyKeeper.GetTypeByAssembly(assemblyName, CONDITIONS_ASSEMBLY_PREFIX + typeName), new object[] { form, node });
                        form.conditions.Add(name, condition);
                        return new ConditionData(condition, name);
                    }
                    else return null;
                }
                catch (Exception e)
                {
                    throw new InvalidXmlException(StringManager.GetLogString("condition_load_error") + Logger.IndentXml(node.OuterXml), e);
                }
            }

            public ICondition TryLoadCondition(string name)
            {
                ConditionData data = null;
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][CONDITIONS_ELEMENT] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT][CONDITIONS_ELEMENT].SelectNodes(CONDITION_ELEMENT))
                    {
                        if (node.Attributes[NAME_ELEMENT] != null && name.Equals(node.Attributes[NAME_ELEMENT].Value, StringComparison.OrdinalIgnoreCase))
                        {
                            try
                            {
                                data = LoadCondition(node);
                                initConditionNodes.Add(data.GetName(), node);
                                // так как разметка коррелирующая с классом
                                break;
                            }
                            catch (Exception e)
                            {
                                throw new InvalidXmlException(StringManager.GetLogString("condition_load_error") + Logger.IndentXml(node.OuterXml), e);
                            }
                        }
                    }
                }

                return data != null ? data.GetCondition() : null;
            }

            public void InitializeCondition(ICondition condition, string name)
            {
                if (!initializingConditions.Contains(condition))
                {
                    if (!condition.IsInitialized)
                    {
                        initializingConditions.Add(condition);
                        try
                        {
                            condition.Init(initConditionNodes[name], form);
                        }
                        catch (Exception e)
                        {
                            throw new Exception(string.Format(StringManager.GetLogString("condition_init_error"), form.Name), e);
                        }
                        initializingConditions.Remove(condition);
                        // Conditions clear the change factory without sending property changes
                        // first.
                        form.ChangeFactory.Clear();
                        condition.OnChange();
                    }
                }
            }

            private void LoadAppropriations()
            {
                form.SetStatus(StringManager.GetSysString("loading_appropriations"), string.Empty);
                // The list is rebuilt on every call; entries are constructed straight from the
                // nodes without a name registry, so equally named entries are all kept.
                form.appropriations = new List<Appropriation>();
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT]["Appropriations"] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT]["Appropriations"].SelectNodes("Appropriation"))
                    {
                        try
                        {
                            Appropriation appropriation = new Appropriation(form, node);
                            form.appropriations.Add(appropriation);
                        }
                        catch (Exception e)
                        {
                            throw new InvalidXmlException(StringManager.GetLogString("appropriation_load_error") + Logger.IndentXml(node.OuterXml), e);
                        }

                    }
                }
            }

            private void LoadFormattings()
            {
                form.SetStatus(StringManager.GetSysString("loading_formattings"), string.Empty);
                // Formattings load like appropriations: a fresh list, one object per node, and any
                // failure wrapped with the node's XML.
                form.formattings = new List<Formatting>();
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT]["Formattings"] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT]["Formattings"].SelectNodes("Formatting"))
                    {
                        try
                        {
                            Formatting formatting = new Formatting(form, node);
                            form.formattings.Add(formatting);
                        }
                        catch (Exception e)
                        {
                            throw new InvalidXmlException(StringManager.GetLogString("formatting_load_error") + Logger.IndentXml(node.OuterXml), e);
                        }
                    }
                }
            }

            private void LoadExecutions()
            {
                form.SetStatus(StringManager.GetSysString("loading_executions"), string.Empty);
                // Executions load the same way, with no names checked and no separate initialize
                // step.
                form.executions = new List<Execution>();
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT]["Executions"] != null)
                {
                    foreach (XmlNode node in document[FORM_ELEMENT]["Executions"].SelectNodes("Execution"))
                    {
                        try
                        {
                            Execution execution = new Execution(form, node);
                            form.executions.Add(execution);
                        }
                        catch (Exception e)
                        {
                            throw new InvalidXmlException(StringManager.GetLogString("execution_load_error") + Logger.IndentXml(node.OuterXml), e);
                        }

                    }
                }
            }

            private void LoadCheckings()
            {
                form.SetStatus(StringManager.GetSysString("loading_checkings"), string.Empty);
                form.checkings = new List<Checking>();
                if (document[FORM_ELEMENT] != null && document[FORM_ELEMENT][CHECKINGS_ELEMENT] != null)
                {
                    Checking checking;
                    // Example: nodes "Incorrect" A, "Empty" B and untyped C load as B, A, C.
                    XmlNodeList checkingNodes = document[FORM_ELEMENT][CHECKINGS_ELEMENT].SelectNodes(CHECKING_ELEMENT);
                    // All "Empty" checks are added before "Incorrect" or untyped ones, whatever
                    // their order in the XML.
                    foreach (XmlNode node in checkingNodes)
                    {
                        try
                        {
                            if (node.Attributes[TYPE_ELEMENT] != null && node.Attributes[TYPE_ELEMENT].Value.Equals("Empty", StringComparison.OrdinalIgnoreCase))
                            {
                                checking = new Checking(form, node);
                                form.checkings.Add(checking);
                            }
                        }
                        catch (Exception e)
                        {
                            throw new InvalidXmlException(StringManager.GetLogString("checking_empty_load_error") + Logger.IndentXml(node.OuterXml), e);
                        }

                    }
                    foreach (XmlNode node in checkingNodes)
                    {
                        try
                        {
                            // Checks whose Type is neither value are ignored.
                            if (node.Attributes[TYPE_ELEMENT] == null || node.Attributes[TYPE_ELEMENT].Value.Equals("Incorrect", StringComparison.OrdinalIgnoreCase))
                            {
                                checking = new Checking(form, node);
                                form.checkings.Add(checking);
                            }
                        }
                        catch (Exception e)
                        {
                            throw new InvalidXmlException(StringManager.GetLogString("checking_incorrect_load_error") + Logger.IndentXml(node.OuterXml), e);
                        }

                    }
                }
            }

            private void LoadFormProperties()
            {
                // Sets and then clears the status text, leaving the bar empty once loading ends.
                form.SetStatus(StringManager.GetSysString("loading_form_properties"), string.Empty);
                form.SetStatus(string.Empty, string.Empty);
            }

            #endregion

            #region Сбор информации для диагностики загрузки данных формы

            /// <summary>
            /// Compares the XML counts with the loaded objects. Parameters and colours may exceed
            /// the XML counts, since input parameters and cached hex colours add entries.
            /// </summary>
            public void CollectDiagnostics(double timeLoad)
            {
                string message = StringManager.GetSysString("loading_form");
                // Each block below counts nodes in the XML and registered objects; when the counts
                // differ it lists names seen more than once, then appends a formatted line to the
                // message.
                int DCCountXml = 0;
                int DCCountDictionary = 0;
                int setDCCountDictionary = 0;
                int apDCCountDictionary = 0;

                //Подсчет DataConnection'ов
                if (document[FORM_ELEMENT][DATA_CONNECTIONS_ELEMENT] != null
                    && document[FORM_ELEMENT][DATA_CONNECTIONS_ELEMENT].SelectNodes(DATA_CONNECTION_ELEMENT) != null)
                {
                    XmlNodeList nodeList = document[FORM_ELEMENT][DATA_CONNECTIONS_ELEMENT].SelectNodes(DATA_CONNECTION_ELEMENT);
                    DCCountXml = nodeList.Count;

                    if (form.dataConnections != null)
                        DCCountDictionary = form.dataConnections.Count;
                    if (form.setDataConnections != null)
                        setDCCountDictionary = form.setDataConnections.Count;
                    if (form.accessPointDataConnections != null)
                        apDCCountDictionary = form.accessPointDataConnections.Count;

                    string repeatNames = string.Empty;
                    List<string> usedNames = new List<string>();
                    // Duplicate names are listed only when the get and set counts differ from the
                    // XML; access-point connections are left out of this sum but counted in the
                    // final check.
                    if (DCCountDictionary + setDCCountDictionary != DCCountXml)
                        foreach (XmlNode node in nodeList)
                        {
                            if (usedNames.Contains(node.Attributes[NAME_ELEMENT].Value))
                                repeatNames += "\r\n\t" + node.Attributes[NAME_ELEMENT].Value;
                            else
                                usedNames.Add(node.Attributes[NAME_ELEMENT].Value);
                        }

                    message += String.Format(StringManager.GetSysString("dc_diagnostic_message"), (DCCountDictionary + setDCCountDictionary).ToString(), DCCountXml.ToString(), repeatNames);
                }

                //Подсчет объектов
                int objCountXml = 0;
                int objCountDictionary = 0;

                if (document[FORM_ELEMENT][MY_OBJECTS_ELEMENT] != null
                    && document[FORM_ELEMENT][MY_OBJECTS_ELEMENT].SelectNodes(MY_OBJECTS_ELEMENT) != null)
                {
                    // Objects are counted by tag name across the whole document, nested MyObject
                    // nodes included.
                    XmlNodeList nodeList = document.GetElementsByTagName(MY_OBJECT_ELEMENT);
                    objCountXml = nodeList.Count;

                    if (form.controls != null)
                        objCountDictionary = form.controls.Count;

                    string repeatNames = string.Empty;
                    List<string> usedNames = new List<string>();
                    if (objCountDictionary != objCountXml)
                        foreach (XmlNode node in nodeList)
                        {
                            if (usedNames.Contains(node.Attributes[NAME_ELEMENT].Value))
                                repeatNames += "\r\n\t" + node.Attributes[NAME_ELEMENT].Value;
                            else
                                usedNames.Add(node.Attributes[NAME_ELEMENT].Value);
                        }

                    message += String.Format(StringManager.GetSysString("object_diagnostic_message"), objCountDictionary.ToString(), objCountXml.ToString(), repeatNames);
                }

                //Подсчет контекстных меню
                int cmCountXml = 0;
                int cmCountDictionary = 0;

                if (document[FORM_ELEMENT][CONTEXT_MENUS_ELEMENT] != null
                    && document[FORM_ELEMENT][CONTEXT_MENUS_ELEMENT].SelectNodes(CONTEXT_MENU_ELEMENT) != null)
                {
                    XmlNodeList nodeList = document[FORM_ELEMENT][CONTEXT_MENUS_ELEMENT].SelectNodes(CONTEXT_MENU_ELEMENT);
                    cmCountXml = nodeList.Count;

                    if (form.contextMenus != null)
                        cmCountDictionary = form.contextMenus.Count;

                    string repeatNames = string.Empty;
                    List<string> usedNames = new List<string>();
                    if (cmCountDictionary != cmCountXml)
                        foreach (XmlNode node in nodeList)
                        {
                            if (usedNames.Contains(node.Attributes[NAME_ELEMENT].Value))
                                repeatNames += "\r\n\t" + node.Attributes[NAME_ELEMENT].Value;
                            else
                                usedNames.Add(node.Attributes[NAME_ELEMENT].Value);
                        }

                    message += String.Format(StringManager.GetSysString("context_menu_diagnostic_message"), cmCountDictionary.ToString(), cmCountXml.ToString(), repeatNames);
                }

                //Подсчет команд
                int comCountXml = 0;
                int comCountDictionary = 0;

                if (document[FORM_ELEMENT][COMMANDS_ELEMENT] != null
                    && document[FORM_ELEMENT][COMMANDS_ELEMENT].SelectNodes(COMMAND_ELEMENT) != null)
                {
                    XmlNodeList nodeList = document[FORM_ELEMENT][COMMANDS_ELEMENT].SelectNodes(COMMAND_ELEMENT);
                    comCountXml = nodeList.Count;

                    if (form.commands != null)
                        comCountDictionary = form.commands.Count;

                    string repeatNames = string.Empty;
                    List<string> usedNames = new List<string>();
                    if (comCountDictionary != comCountXml)
                        foreach (XmlNode node in nodeList)
                        {
                            if (usedNames.Contains(node.Attributes[NAME_ELEMENT].Value))
                                repeatNames += "\r\n\t" + node.Attributes[NAME_ELEMENT].Value;
                            else
                                usedNames.Add(node.Attributes[NAME_ELEMENT].Value);
                        }

                    message += String.Format(StringManager.GetSysString("command_diagnostic_message"), comCountDictionary.ToString(), comCountXml.ToString(), repeatNames);
                }

                //Подсчет условий
                int conCountXml = 0;
                int conCountDictionary = 0;

                if (document[FORM_ELEMENT][CONDITIONS_ELEMENT] != null
                    && document[FORM_ELEMENT][CONDITIONS_ELEMENT].SelectNodes(CONDITION_ELEMENT) != null)
                {
                    XmlNodeList nodeList = document[FORM_ELEMENT][CONDITIONS_ELEMENT].SelectNodes(CONDITION_ELEMENT);
                    conCountXml = nodeList.Count;

                    if (form.conditions != null)
                        conCountDictionary = form.conditions.Count;

                    string repeatNames = string.Empty;
                    List<string> usedNames = new List<string>();
                    if (conCountDictionary != conCountXml)
                        foreach (XmlNode node in nodeList)
                        {
                            if (usedNames.Contains(node.Attributes[NAME_ELEMENT].Value))
                                repeatNames += "\r\n\t" + node.Attributes[NAME_ELEMENT].Value;
                            else
                                usedNames.Add(node.Attributes[NAME_ELEMENT].Value);
                        }

                    message += String.Format(StringManager.GetSysString("condition_diagnostic_message"), conCountDictionary.ToString(), conCountXml.ToString(), repeatNames);
                }

                //Подсчет методов выполнения
                int extCountXml = 0;
                int extCountDictionary = 0;

                if (document[FORM_ELEMENT]["Executions"] != null
                    && document[FORM_ELEMENT]["Executions"].SelectNodes("Execution") != null)
                {
                    extCountXml = document[FORM_ELEMENT]["Executions"].SelectNodes("Execution").Count;

                    if (form.executions != null)
                        extCountDictionary = form.executions.Count;

                    message += String.Format(StringManager.GetSysString("execution_diagnostic_message"), extCountDictionary.ToString(), extCountXml.ToString());
                }

                //Подсчет параметров
                int parCountXml = 0;
                int parCountDictionary = 0;

                if (document[FORM_ELEMENT][PARAMETERS_ELEMENT] != null
                    && document[FORM_ELEMENT][PARAMETERS_ELEMENT].SelectNodes(PARAMETER_ELEMENT) != null)
                {
                    parCountXml = document[FORM_ELEMENT][PARAMETERS_ELEMENT].SelectNodes(PARAMETER_ELEMENT).Count;

                    if (form.parameters != null)
                        parCountDictionary = form.parameters.Count;

                    message += String.Format(StringManager.GetSysString("parameter_diagnostic_message"), parCountDictionary.ToString(), parCountXml.ToString());
                }

                //Подсчет обоснований
                int apprCountXml = 0;
                int apprCountDictionary = 0;

                if (document[FORM_ELEMENT]["Appropriations"] != null
                    && document[FORM_ELEMENT]["Appropriations"].SelectNodes("Appropriation") != null)
                {
                    apprCountXml = document[FORM_ELEMENT]["Appropriations"].SelectNodes("Appropriation").Count;

                    if (form.appropriations != null)
                        apprCountDictionary = form.appropriations.Count;

                    message += String.Format(StringManager.GetSysString("appropriation_diagnostic_message"), apprCountDictionary.ToString(), apprCountXml.ToString());
                }

                //Подсчет форматирований
                int formatCountXml = 0;
                int formatCountDictionary = 0;

                if (document[FORM_ELEMENT]["Formattings"] != null
                    && document[FORM_ELEMENT]["Formattings"].SelectNodes("Formatting") != null)
                {
                    formatCountXml = document[FORM_ELEMENT]["Formattings"].SelectNodes("Formatting").Count;

                    if (form.formattings != null)
                        formatCountDictionary = form.formattings.Count;

                    message += String.Format(StringManager.GetSysString("formatting_diagnostic_message"), formatCountDictionary.ToString(), formatCountXml.ToString());
                }

                //Подсчет проверок
                int checkCountXml = 0;
                int checkCountDictionary = 0;

                if (document[FORM_ELEMENT][CHECKINGS_ELEMENT] != null
                    && document[FORM_ELEMENT][CHECKINGS_ELEMENT].SelectNodes(CHECKING_ELEMENT) != null)
                {
                    checkCountXml = document[FORM_ELEMENT][CHECKINGS_ELEMENT].SelectNodes(CHECKING_ELEMENT).Count;

                    if (form.checkings != null)
                        checkCountDictionary = form.checkings.Count;

                    message += String.Format(StringManager.GetSysString("checking_diagnostic_message"), checkCountDictionary.ToString(), checkCountXml.ToString());
                }

                //Подсчет цветов
                int colorCountXml = 0;
                int colorCountDictionary = 0;

                // A form without an Appearance element has no colors and no font styles to count.
                if (document[FORM_ELEMENT][APPEARANCE_ELEMENT]?["Colors"] != null
                    && document[FORM_ELEMENT][APPEARANCE_ELEMENT]["Colors"].SelectNodes("Color") != null)
                {
                    colorCountXml = document[FORM_ELEMENT][APPEARANCE_ELEMENT]["Colors"].SelectNodes("Color").Count;

                    if (form.colors != null)
                        colorCountDictionary = form.colors.Count;

                    message += String.Format(StringManager.GetSysString("color_diagnostic_message"), colorCountDictionary.ToString(), colorCountXml.ToString());
                }

                //Подсчет шрифтов
                int fontCountXml = 0;
                int fontCountDictionary = 0;

                if (document[FORM_ELEMENT][APPEARANCE_ELEMENT]?[FONT_STYLES_ELEMENT] != null
                    && document[FORM_ELEMENT][APPEARANCE_ELEMENT][FONT_STYLES_ELEMENT].SelectNodes("FontStyle") != null)
                {
                    fontCountXml = document[FORM_ELEMENT][APPEARANCE_ELEMENT][FONT_STYLES_ELEMENT].SelectNodes("FontStyle").Count;

                    if (form.fonts != null)
                        fontCountDictionary = form.fonts.Count;

                    message += String.Format(StringManager.GetSysString("font_style_diagnostic_message"), fontCountDictionary.ToString(), fontCountXml.ToString());
                }



                // Example: 5 parameters in the XML plus 2 input-only parameters give 7 registered,
                // which is at least 5 and passes; 4 font styles in the XML but 3 loaded fail.
                bool resultGood = (
                    (DCCountXml == DCCountDictionary + setDCCountDictionary + apDCCountDictionary)
                    && (objCountXml == objCountDictionary)
                    && (cmCountXml == cmCountDictionary)
                    && (comCountXml == comCountDictionary)
                    && (conCountXml == conCountDictionary)
                    && (extCountXml == extCountDictionary)
                    && (parCountXml <= parCountDictionary)
                    && (formatCountXml == formatCountDictionary)
                    && (apprCountXml == apprCountDictionary)
                    && (checkCountXml == checkCountDictionary)
                    && (colorCountXml <= colorCountDictionary)
                    && (fontCountXml == fontCountDictionary)
                    );
                message += string.Format(StringManager.GetSysString("load_time"), timeLoad);
                if (resultGood)
                    message += StringManager.GetSysString("diagnostic_message_success");
                else
                {
                    message += StringManager.GetSysString("diagnostic_message_error");
                    // A failed check also puts a short error text in the status bar, whether or
                    // not the message box is shown.
                    form.SetStatus(StringManager.GetSysString("form_loaded_with_errors_short"), string.Empty);
                }
                if (form.showDiagMessage)
                    MessageBox.Show(message);
            }

            #endregion
            #endregion

            #region Классы для загрузки данных, инициализирующие необходимые элементы управления классами
            /// <summary>
            /// This holder and the similar ones below pair a created object with its XML name
            /// between its Load and Initialize steps.
            /// </summary>
            private class DataConnectionData
            {
                private IDataConnection dataConnection;
                private string name;
                public DataConnectionData(IDataConnection dataConnection, string name)
                {
                    this.dataConnection = dataConnection;
                    this.name = name;
                }

                public IDataConnection DataConnection { get { return dataConnection; } }
                public string Name { get { return name; } }
            }

            private class ParameterData
            {
                private IParameter parameter;
                private string name;
                public ParameterData(IParameter parameter, string name)
                {
                    this.parameter = parameter;
                    this.name = name;
                }
                public IParameter GetParameter()
                {
                    return parameter;
                }
                public string GetName()
                {
                    return name;
                }
            }

            private class CommandData
            {
                private ICommand command;
                private string name;
                public CommandData(ICommand command, string name)
                {
                    this.command = command;
                    this.name = name;
                }
                public ICommand GetCommand()
                {
                    return command;
                }
                public string GetName()
                {
                    return name;
                }
            }

            private class ContextMenuData
            {
                private IContextMenu contextMenu;
                private string name;
                public ContextMenuData(IContextMenu contextMenu, string name)
                {
                    this.contextMenu = contextMenu;
                    this.name = name;
                }
                public IContextMenu GetContextMenu()
                {
                    return contextMenu;
                }
                public string GetName()
                {
                    return name;
                }
            }

            /// <summary>
            /// Also carries the parent control and the platform control used as container, both
            /// decided in LoadControl.
            /// </summary>
            private class ControlData
            {
                public ControlData(IControl control, string name, IControl parentControl, Control parentWindowsControl)
                {
                    this.Control = control;
                    this.Name = name;
                    this.ParentControl = parentControl;
                    this.ParentWindowsControl = parentWindowsControl;
                }

                public IControl Control { get; }
                public string Name { get; }
                public IControl ParentControl { get; }
                public Control ParentWindowsControl { get; }
            }

            private class ConditionData
            {
                private ICondition condition;
                private string name;
                public ConditionData(ICondition condition, string name)
                {
                    this.condition = condition;
                    this.name = name;
                }
                public ICondition GetCondition()
                {
                    return condition;
                }
                public string GetName()
                {
                    return name;
                }
            }
            #endregion
        }
        #endregion
    }
}
