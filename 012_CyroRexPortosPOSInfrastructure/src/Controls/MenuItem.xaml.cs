/*
 * Defines a menu entry as a WPF user control whose label, shortcut tooltip, command, sort hint,
 * icon, color, group name and key bindings are bindable dependency properties. Change notification
 * is bridged to INotifyPropertyChanging and INotifyPropertyChanged. Coercion of those eight
 * properties raises PropertyChanging before a value is stored, and the OnPropertyChanged override
 * raises PropertyChanged afterwards. Every IList member forwards to the KeyBindings collection, so
 * the control can be handled as a list of KeyBinding objects. IMenuItem exposes that same
 * collection as IKeyBindingCollection.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CyroRex.Portos.POS.Infrastructure.Services;

namespace CyroRex.Portos.POS.Infrastructure.Controls {
	public partial class MenuItem : UserControl, IMenuItem, INotifyPropertyChanged, INotifyPropertyChanging, IList {
		#region Properties
		/// <summary>
		/// Each registration passes no change callback, only a coerce lambda carrying the
		/// property's own name. Setting the property therefore runs CoerceValueCallback first,
		/// which raises PropertyChanging for that name.
		/// </summary>
		public static readonly DependencyProperty LabelProperty = DependencyProperty.Register(
			nameof(Label), typeof( string ), typeof( MenuItem ), new PropertyMetadata( null, null, ( d, v ) => CoerceValueCallback( d, nameof(Label), v ) ) );

		public string Label {
			get => ( string ) GetValue( LabelProperty );
			set => SetValue( LabelProperty, value );
		}
		
		public static readonly DependencyProperty ShortcutTooltipProperty = DependencyProperty.Register(
			nameof(ShortcutTooltip), typeof( string ), typeof( MenuItem ), new PropertyMetadata( null, null, ( d, v ) => CoerceValueCallback( d, nameof(ShortcutTooltip), v ) ) );

		public string ShortcutTooltip {
			get => ( string ) GetValue( ShortcutTooltipProperty );
			set => SetValue( ShortcutTooltipProperty, value );
		}
		
		public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
			nameof(Command), typeof( ICommand ), typeof( MenuItem ), new PropertyMetadata( null, null, ( d, v ) => CoerceValueCallback( d, nameof(Command), v ) ) );

		public ICommand Command {
			get => ( ICommand ) GetValue( CommandProperty );
			set => SetValue( CommandProperty, value );
		}
		
		public static readonly DependencyProperty SortHintProperty = DependencyProperty.Register(
			nameof(SortHint), typeof( int ), typeof( MenuItem ), new PropertyMetadata( 0, null, ( d, v ) => CoerceValueCallback( d, nameof(SortHint), v ) ) );

		public int SortHint {
			get => ( int ) GetValue( SortHintProperty );
			set => SetValue( SortHintProperty, value );
		}
		
		public static readonly DependencyProperty IconProperty = DependencyProperty.Register(
			nameof(Icon), typeof( string ), typeof( MenuItem ), new PropertyMetadata( null, null, ( d, v ) => CoerceValueCallback( d, nameof(Icon), v ) ) );

		public string Icon {
			get => ( string ) GetValue( IconProperty );
			set => SetValue( IconProperty, value );
		}
		
		public static readonly DependencyProperty ColorProperty = DependencyProperty.Register(
			nameof(Color), typeof( string ), typeof( MenuItem ), new PropertyMetadata( null, null, ( d, v ) => CoerceValueCallback( d, nameof(Color), v ) ) );

		public string Color {
			get => ( string ) GetValue( ColorProperty );
			set => SetValue( ColorProperty, value );
		}
		
		public static readonly DependencyProperty GroupNameProperty = DependencyProperty.Register(
			nameof(GroupName), typeof( string ), typeof( MenuItem ), new PropertyMetadata( null, null, ( d, v ) => CoerceValueCallback( d, nameof(GroupName), v ) ) );

		public string GroupName {
			get => ( string ) GetValue( GroupNameProperty );
			set => SetValue( GroupNameProperty, value );
		}
		
		/// <summary>
		/// The default value is one KeyBindingCollection created at registration and shared by
		/// every MenuItem that never sets its own.
		/// </summary>
		public static readonly DependencyProperty KeyBindingsProperty = DependencyProperty.Register(
			nameof(KeyBindings), typeof( KeyBindingCollection ), typeof( MenuItem ), new PropertyMetadata( new KeyBindingCollection(), null, ( d, v ) => CoerceValueCallback( d, nameof(KeyBindings), v ) ) );

		public KeyBindingCollection KeyBindings {
			get => ( KeyBindingCollection ) GetValue( KeyBindingsProperty );
			set => SetValue( KeyBindingsProperty, value );
		}
		#endregion



		#region Events
		public event PropertyChangedEventHandler PropertyChanged;

		public event PropertyChangingEventHandler PropertyChanging;

		protected void RaisePropertyChanging( PropertyChangingEventArgs args ) {
			PropertyChanging?.Invoke( this, args );
		}

		/// <summary>
		/// This runs for every dependency property change, including properties inherited from
		/// UserControl. PropertyChanged therefore covers more names than PropertyChanging does.
		/// </summary>
		protected override void OnPropertyChanged( DependencyPropertyChangedEventArgs e ) {
			base.OnPropertyChanged( e );
			PropertyChanged?.Invoke( this, new PropertyChangedEventArgs( e.Property.Name ) );
		}

		/// <summary>
		/// Returns the value unchanged; it exists only to raise the notification. If the value
		/// being set equals the current one, WPF reports no change, so PropertyChanging can fire
		/// with no PropertyChanged after it.
		/// </summary>
		private static object CoerceValueCallback( DependencyObject d, string propertyName, object baseValue ) {
			( ( MenuItem ) d ).RaisePropertyChanging( new PropertyChangingEventArgs( propertyName ) );
			return baseValue;
		}
		#endregion
		
			
		
		public MenuItem() {
			InitializeComponent();

			// Gives each instance its own collection, so the IList members below never add to the
			// shared default.
			KeyBindings = new KeyBindingCollection();
		}
		
		
		
		#region IList -- redirect to KeyBindings
		/// <summary>
		/// With two bindings already present, adding a KeyBinding returns 2, its index after the
		/// append. Any other object is ignored and returns -1.
		/// </summary>
		public int Add( object item ) {
			if ( item is KeyBinding kb )
				KeyBindings.Add( kb );
			else
				return -1;

			return KeyBindings.Count - 1;
		}

		public void Clear() {
			KeyBindings.Clear();
		}

		public bool Contains( object value ) {
			// These members cast the argument to KeyBinding, so any other non-null type throws
			// InvalidCastException instead of being ignored as in Add.
			return KeyBindings.Contains( ( KeyBinding ) value );
		}

		public int IndexOf( object value ) {
			return KeyBindings.IndexOf( ( KeyBinding ) value );
		}

		public void Insert( int index, object value ) {
			KeyBindings.Insert( index, ( KeyBinding ) value );
		}

		public bool IsFixedSize => ( ( IList ) KeyBindings ).IsFixedSize;

		public bool IsReadOnly => ( ( IList ) KeyBindings ).IsReadOnly;

		public void Remove( object value ) {
			KeyBindings.Remove( ( KeyBinding ) value );
		}

		public void RemoveAt( int index ) {
			KeyBindings.RemoveAt( index );
		}

		public object this[ int index ] {
			get => KeyBindings[ index ];
			set => KeyBindings[ index ] = ( KeyBinding ) value;
		}

		public void CopyTo( Array array, int index ) {
			// The target must be a KeyBinding[]; any other array type throws InvalidCastException.
			KeyBindings.CopyTo( ( KeyBinding[] ) array, index );
		}

		public int Count => KeyBindings.Count;

		public bool IsSynchronized => ( ( ICollection ) KeyBindings ).IsSynchronized;

		public object SyncRoot => ( ( ICollection ) KeyBindings ).SyncRoot;

		IKeyBindingCollection IMenuItem.KeyBindings => KeyBindings;

		public IEnumerator GetEnumerator() {
			return KeyBindings.GetEnumerator();
		}
		#endregion
		
		
		
		/// <summary>
		/// The count comes from the inherited InputBindings, not from KeyBindings. Icon "save" and
		/// Label "Save" give "[save] Save, Command: ..., Input bindings: n".
		/// </summary>
		public override string ToString() {
			return $"[{Icon}] {Label}, Command: {Command}, Input bindings: {InputBindings?.Count}";
		}
	}
}
