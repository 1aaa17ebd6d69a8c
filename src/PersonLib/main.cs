/*
 * Exposes person records, each with a Name, Seniority, Wage and Monthes value, to WPF data binding
 * through view models that raise change notifications and report per-property validation errors.
 * PresonEditeViewModel loads five generated PersonViewModel instances from GetDatas, wraps them in
 * a ListCollectionView and copies the view's current item into SelectorPerson. Each
 * PersonViewModel writes edits through to its PersonModel and raises PropertyChanged. It also
 * listens to its own event, so edits to Wage, Monthes or Seniority also announce Total and rerun
 * validation. The EventBridge classes adapt delegates and F# function values so these
 * subscriptions can be made through the F# event helper, and PersonSequence is the state machine
 * that produces the five persons. RelayCommand is a separate ICommand that hands its work to two
 * supplied handlers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Control;
using EventSupport;

namespace PersonLib {
    /// <summary>
    /// ICommand that forwards CanExecute and Execute to the predicate and action given at
    /// construction; the stored handlers are also exposed read-only through _canExecute and
    /// _execute.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class RelayCommand : ICommand {
        internal Predicate<object> CanExecuteHandler;
        internal Action<object> ExecuteHandler;

        public RelayCommand(Predicate<object> canExecute, Action<object> execute) {
            CanExecuteHandler = canExecute;
            ExecuteHandler = execute;
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public Predicate<object> _canExecute {
            get { return CanExecuteHandler; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public Action<object> _execute {
            get { return ExecuteHandler; }
        }

        /// <summary>
        /// A null predicate means the command is always executable; otherwise the predicate
        /// decides, receiving the command parameter unchanged.
        /// </summary>
        bool ICommand.CanExecute(object paramer) {
            if (CanExecuteHandler == null) {
                return true;
            }
            return CanExecuteHandler.Invoke(paramer);
        }

        /// <summary>
        /// Runs the action with the parameter without consulting the predicate, so a caller
        /// invoking Execute directly skips the CanExecute test.
        /// </summary>
        void ICommand.Execute(object paramer) {
            ExecuteHandler.Invoke(paramer);
        }

        /// <summary>
        /// Handlers added or removed here are discarded, so this command never raises
        /// CanExecuteChanged itself.
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged {
            add {
            }

            remove {
            }
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class PersonModel {
        /// <summary>
        /// Plain mutable record behind a PersonViewModel; its properties only store and return
        /// these fields, with no validation or notification, which PersonViewModel adds on top.
        /// </summary>
        internal string name;
        internal double seniority;
        internal int monthes;
        internal double wage;

        /// <summary>
        /// The argument order is seniority, wage, then monthes, which differs from the field order
        /// above; PersonSequence passes 299.502, 4904.0, 5 in this order.
        /// </summary>
        public PersonModel(string name, double seniority, double wage, int monthes) {
            this.name = name;
            this.seniority = seniority;
            this.wage = wage;
            this.monthes = monthes;
        }

        public string Name {
            set {
                name = value;
            }
            get {
                return name;
            }
        }
        public double Seniority {
            set {
                seniority = value;
            }
            get {
                return seniority;
            }
        }
        public double Wage {
            set {
                wage = value;
            }
            get {
                return wage;
            }
        }
        public int Monthes {
            set {
                monthes = value;
            }
            get {
                return monthes;
            }
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class PersonViewModel : INotifyPropertyChanged, IDataErrorInfo {
        internal double TotalValue;
        /// <summary>
        /// The model every property reads from and writes to; edits go straight into it, so any
        /// other holder of the same PersonModel sees them at once.
        /// </summary>
        internal PersonModel ModelData;
        public FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> propertyChanged;
        /// <summary>
        /// Maps a property name ("Monthes", "Seniority" or "Wage") to its current error message; a
        /// key is present only while that property is invalid.
        /// </summary>
        internal IDictionary<string, string> ErrorMessages;
        /// <summary>
        /// Set to 1 at the end of construction; every member checks it and calls FailInit while it
        /// is still below 1, so use of a half-built instance fails.
        /// </summary>
        internal int InitState;

        public PersonViewModel(PersonModel model) {
            // The reference cell holds this instance so the forwarding closure can reach it later;
            // it is filled straight away, before any handler can fire.
            FSharpRef<PersonViewModel> self = new FSharpRef<PersonViewModel>(null);
            self.contents = this;
            ModelData = model;
            propertyChanged = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();
            ErrorMessages = new Dictionary<string, string>();
            // InitState must be 1 before the subscription below, because adding the handler goes
            // through the PropertyChanged add accessor, which itself checks InitState.
            InitState = 1;
            // Subscribes the view model to its own PropertyChanged event through EventBridge, so
            // every notification it raises is routed to DataChanged via PersonChangeForwarder.
            Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>(new EventBridge.PropertyChangedAdder(this), new EventBridge.PropertyChangedRemover(this), new EventBridge.PropertyChangedHandlerFactory()).AddHandler(new PropertyChangedEventHandler(new EventBridge.PersonChangeForwarder(self).Invoke));
        }

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public double total {
            get { return TotalValue; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public PersonModel model {
            get { return ModelData; }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public IDictionary<string, string> errors {
            get { return ErrorMessages; }
        }

        /// <summary>
        /// Rechecks all three numeric properties on each call and sets or clears one entry per
        /// property; Name is not checked. Negative values are still stored in the model and only
        /// flagged here: Wage = -1 leaves ErrorMessages["Wage"] set until a later edit makes it 0
        /// or more.
        /// </summary>
        internal void Validate() {
            if (Volatile.Read(ref InitState) < 1) {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            if (Monthes < 0) {
                ErrorMessages["Monthes"] = "月份只能是大于或等于0的整数！";
            } else {
                ClearError("Monthes");
            }
            if (Seniority < 0.0) {
                ErrorMessages["Seniority"] = "福利必须大于等于0元";
            } else {
                ClearError("Seniority");
            }
            if (Wage < 0.0) {
                ErrorMessages["Wage"] = "月工资必须大于或等于0元";
            } else {
                ClearError("Wage");
            }
        }

        /// <summary>
        /// Removing a missing key does nothing, so this can be called for properties that never had
        /// an error.
        /// </summary>
        internal void ClearError(string name) {
            if (Volatile.Read(ref InitState) < 1) {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            if (ErrorMessages.ContainsKey(name)) {
                ErrorMessages.Remove(name);
            }
        }

        /// <summary>
        /// Runs for every PropertyChanged this instance raises. For Wage, Monthes or Seniority it
        /// also raises Total so bindings refresh the derived value. That Total notification
        /// re-enters this method, matches none of the three names and only validates again, so one
        /// such edit runs Validate twice.
        /// </summary>
        internal void DataChanged(object sender, PropertyChangedEventArgs args) {
            if (Volatile.Read(ref InitState) < 1) {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            string propertyName = args.PropertyName;
            if (string.Equals(propertyName, "Wage") || string.Equals(propertyName, "Monthes") || string.Equals(propertyName, "Seniority")) {
                propertyChanged.Trigger(this, new PropertyChangedEventArgs("Total"));
            }
            Validate();
        }

        public double Total {
            get {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                // Computed on each read, not cached, with Monthes widened to double before the
                // multiply. For a generated person: 299.502 + 5 * 4904.0 = 24819.502.
                return ModelData.Seniority + ModelData.Monthes * ModelData.Wage;
            }
        }

        public string Name {
            get {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                return ModelData.Name;
            }
            set {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                ModelData.Name = value;
                // DataChanged then only reruns Validate, since Name is not one of the inputs to
                // Total.
                propertyChanged.Trigger(this, new PropertyChangedEventArgs("Name"));
            }
        }

        public double Seniority {
            get {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                return ModelData.Seniority;
            }
            set {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                // The model is updated before the event is raised, so handlers, DataChanged
                // included, read the new value.
                ModelData.Seniority = value;
                propertyChanged.Trigger(this, new PropertyChangedEventArgs("Seniority"));
            }
        }

        public int Monthes {
            get {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                return ModelData.Monthes;
            }
            set {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                ModelData.Monthes = value;
                propertyChanged.Trigger(this, new PropertyChangedEventArgs("Monthes"));
            }
        }

        public double Wage {
            get {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                return ModelData.Wage;
            }
            set {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                ModelData.Wage = value;
                propertyChanged.Trigger(this, new PropertyChangedEventArgs("Wage"));
            }
        }

        /// <summary>
        /// The object-level error is always empty; errors are reported only per property through
        /// the indexer below.
        /// </summary>
        string IDataErrorInfo.Error {
            get {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                return "";
            }
        }

        /// <summary>
        /// Returns the stored message for the named property, or an empty string, which WPF treats
        /// as valid; a name that Validate never checks, such as Name, always gets the empty string.
        /// </summary>
        string IDataErrorInfo.this[string name] {
            get {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                if (ErrorMessages.ContainsKey(name)) {
                    return ErrorMessages[name];
                }
                return "";
            }
        }

        /// <summary>
        /// Binding clients attach here; the same FSharpEvent also carries this instance's own
        /// DataChanged subscription made in the constructor.
        /// </summary>
        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged {
            add {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                propertyChanged.Publish.AddHandler(value);
            }

            remove {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                propertyChanged.Publish.RemoveHandler(value);
            }
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class GetDatas {
        /// <summary>
        /// Creates a new PersonSequence in its start state and copies its items into an
        /// ObservableCollection, so each call yields five new, independent PersonViewModel
        /// instances.
        /// </summary>
        public ObservableCollection<PersonViewModel> GetPersons() {
            // Position 0, no enumerator, state 0 and no current item: the state GenerateNext
            // treats as not yet started.
            IEnumerable<PersonViewModel> persons = new EventBridge.PersonSequence(0, null, 0, null);
            return new ObservableCollection<PersonViewModel>(persons);
        }
    }

    /// <summary>
    /// Screen-level view model holding the list of people and the selected one; selection follows
    /// the ListCollectionView's current item through the CurrentChanged subscription.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public class PresonEditeViewModel : INotifyPropertyChanged {
        public ObservableCollection<PersonViewModel> _Persons;
        /// <summary>
        /// View over _Persons; moving its current item drives SelectorPerson through
        /// SelectorChanged.
        /// </summary>
        public ListCollectionView _LPersons;
        public PersonViewModel _SelectorPerson;
        internal FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> PropertyChangedEvent;
        internal int InitState;

        public PresonEditeViewModel() {
            FSharpRef<PresonEditeViewModel> self = new FSharpRef<PresonEditeViewModel>(null);
            self.contents = this;
            // Loads the five generated persons; _LPersons then wraps this same collection, so
            // changes to _Persons show in the view.
            _Persons = new GetDatas().GetPersons();
            _LPersons = new ListCollectionView(_Persons);
            PropertyChangedEvent = new FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs>();
            // Set before subscribing so SelectorChanged passes its InitState check as soon as
            // CurrentChanged fires.
            InitState = 1;
            // Hooks the view's CurrentChanged event through EventBridge so each change of current
            // item calls SelectorChanged on the instance held in the self reference.
            Microsoft.FSharp.Core.CompilerServices.RuntimeHelpers.CreateEvent<EventHandler, EventArgs>(new EventBridge.CurrentChangedAdder(_LPersons), new EventBridge.CurrentChangedRemover(_LPersons), new EventBridge.EventHandlerFactory()).AddHandler(new EventHandler(new EventBridge.SelectorChangedForwarder(self).Invoke));
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpEvent<PropertyChangedEventHandler, PropertyChangedEventArgs> _propertyChanged {
            get { return PropertyChangedEvent; }
        }

        public ListCollectionView Persons {
            get {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                return _LPersons;
            }
        }

        /// <summary>
        /// The setter stores the value without raising SelectorPerson and without moving the view's
        /// current item; only SelectorChanged raises that notification.
        /// </summary>
        public PersonViewModel SelectorPerson {
            set {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                _SelectorPerson = value;
            }
            get {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                return _SelectorPerson;
            }
        }

        internal void NotifyPropertyChanged(string name) {
            if (Volatile.Read(ref InitState) < 1) {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            PropertyChangedEvent.Trigger(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Copies the view's current item into _SelectorPerson and raises SelectorPerson. When the
        /// current item is null, as for an empty list or a position outside the items, the previous
        /// selection is kept and nothing is raised.
        /// </summary>
        internal void SelectorChanged<TSender, TArgs>(TSender sender, TArgs arg) {
            if (Volatile.Read(ref InitState) < 1) {
                LanguagePrimitives.IntrinsicFunctions.FailInit();
            }
            if (_LPersons.CurrentItem != null) {
                _SelectorPerson = (PersonViewModel)_LPersons.CurrentItem;
                NotifyPropertyChanged("SelectorPerson");
            }
        }

        event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged {
            add {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                PropertyChangedEvent.Publish.AddHandler(value);
            }

            remove {
                if (Volatile.Read(ref InitState) < 1) {
                    LanguagePrimitives.IntrinsicFunctions.FailInit();
                }
                PropertyChangedEvent.Publish.RemoveHandler(value);
            }
        }
    }
}

namespace EventSupport {
    /// <summary>
    /// Adapters that let RuntimeHelpers.CreateEvent subscribe .NET events: adders and removers
    /// perform += and -=, factories turn a curried F# callback into a delegate, and forwarders
    /// route fired events back into a view model through its reference cell.
    /// </summary>
    internal static class EventBridge {
        [Serializable]
        internal class PropertyChangedAdder : FSharpFunc<PropertyChangedEventHandler, Unit> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public INotifyPropertyChanged eventTarget;

            internal PropertyChangedAdder(INotifyPropertyChanged eventTarget) {
                this.eventTarget = eventTarget;
            }

            /// <summary>
            /// Adds the given delegate to the target's PropertyChanged; null serves as the Unit
            /// result.
            /// </summary>
            public override Unit Invoke(PropertyChangedEventHandler eventDelegate) {
                this.eventTarget.PropertyChanged += eventDelegate;
                return null;
            }
        }

        [Serializable]
        internal class PropertyChangedRemover : FSharpFunc<PropertyChangedEventHandler, Unit> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public INotifyPropertyChanged eventTarget;

            internal PropertyChangedRemover(INotifyPropertyChanged eventTarget) {
                this.eventTarget = eventTarget;
            }

            /// <summary>
            /// Removes the delegate; only the same delegate instance that was added will be found
            /// and removed.
            /// </summary>
            public override Unit Invoke(PropertyChangedEventHandler eventDelegate) {
                this.eventTarget.PropertyChanged -= eventDelegate;
                return null;
            }
        }

        [Serializable]
        [SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class PropertyChangedInvoker {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<PropertyChangedEventArgs, Unit>> callback;

            public PropertyChangedInvoker(FSharpFunc<object, FSharpFunc<PropertyChangedEventArgs, Unit>> callback) {
                this.callback = callback;
            }

            /// <summary>
            /// Calls the curried callback with sender and args in a single step.
            /// </summary>
            internal void Invoke(object sender, PropertyChangedEventArgs e) {
                FSharpFunc<object, PropertyChangedEventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }

        [Serializable]
        internal class PropertyChangedHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<PropertyChangedEventArgs, Unit>>, PropertyChangedEventHandler> {
            internal PropertyChangedHandlerFactory() {
            }

            /// <summary>
            /// Wraps the curried callback in a PropertyChangedEventHandler so it can be attached to
            /// a .NET event.
            /// </summary>
            public override PropertyChangedEventHandler Invoke(FSharpFunc<object, FSharpFunc<PropertyChangedEventArgs, Unit>> callback) {
                return new PropertyChangedEventHandler(new EventBridge.PropertyChangedInvoker(callback).Invoke);
            }
        }

        [Serializable]
        [SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class PersonChangeForwarder {
            public FSharpRef<PersonLib.PersonViewModel> target;

            public PersonChangeForwarder(FSharpRef<PersonLib.PersonViewModel> target) {
                this.target = target;
            }

            /// <summary>
            /// CheckThis fails if the reference cell is still empty; the PersonViewModel
            /// constructor fills it before creating this forwarder.
            /// </summary>
            internal void Invoke(object sender, PropertyChangedEventArgs e) {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<PersonLib.PersonViewModel>(target.contents).DataChanged(sender, e);
            }
        }

        /// <summary>
        /// State machine yielding five PersonViewModel instances for positions 1 to 5. StateIndex 0
        /// means not started, 1 means the enumerator was just created, 2 means an item was just
        /// produced, and 3 means finished.
        /// </summary>
        [Serializable]
        [SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class PersonSequence : GeneratedSequenceBase<PersonLib.PersonViewModel> {
            public int Position;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public IEnumerator<int> @enum;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public int StateIndex;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public PersonLib.PersonViewModel current;

            public PersonSequence(int position, IEnumerator<int> @enum, int stateIndex, PersonLib.PersonViewModel current) {
                this.Position = position;
                this.@enum = @enum;
                this.StateIndex = stateIndex;
                this.current = current;
            }

            /// <summary>
            /// Returns 1 after storing a new item in current, and 0 when done. From state 0 it
            /// creates the enumerator over 1 to 5, moves to state 1, reads 1 and returns a person
            /// for position 1 in state 2. Each later call in state 2 reads the next number; after
            /// 5, MoveNext fails, so it disposes the enumerator, enters state 3 and returns 0.
            /// </summary>
            public override int GenerateNext(ref IEnumerable<PersonLib.PersonViewModel> next) {
                bool iterate = true;
                switch (StateIndex) {
                    // In state 1 the enumerator is not advanced; control drops to the finishing
                    // steps below.
                    case 1:
                        iterate = false;
                        break;
                    case 2:
                        // Position is reset here and then overwritten by the next enumerator
                        // value.
                        Position = 0;
                        break;
                    case 3:
                        current = null;
                        return 0;
                    default:
                        // The range 1 to 5 with step 1 fixes the number of generated persons at
                        // five.
                        @enum = Operators.OperatorIntrinsics.RangeInt32(1, 1, 5).GetEnumerator();
                        StateIndex = 1;
                        break;
                }
                if (iterate && @enum.MoveNext()) {
                    Position = @enum.Current;
                    StateIndex = 2;
                    // Each person gets a name formatted from the position and the same values
                    // 299.502, 4904.0 and 5, in the PersonModel constructor's seniority, wage,
                    // monthes order.
                    current = new PersonLib.PersonViewModel(new PersonLib.PersonModel(ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("小白 %d")).Invoke(Position), 299.502, 4904.0, 5));
                    return 1;
                }
                // Finishing path: dispose the enumerator and clear references so a finished
                // sequence holds nothing.
                StateIndex = 3;
                LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(@enum);
                @enum = null;
                current = null;
                return 0;
            }

            /// <summary>
            /// Called when enumeration stops early. It disposes the enumerator unless the sequence
            /// never started, and rethrows the caught exception once state 3 is reached. The state
            /// is set to 3 before Dispose, so a throwing Dispose still ends the loop after one
            /// pass.
            /// </summary>
            public override void Close() {
                Exception error = null;
                while (StateIndex != 3) {
                    try {
                        if (StateIndex != 0) {
                            StateIndex = 3;
                            LanguagePrimitives.IntrinsicFunctions.Dispose<IEnumerator<int>>(@enum);
                        }
                        StateIndex = 3;
                        current = null;
                    } catch (Exception ex) {
                        error = ex;
                    }
                }
                if (error != null) {
                    throw error;
                }
            }

            /// <summary>
            /// True only in states 1 and 2, when an enumerator may be held and Close has work to
            /// do.
            /// </summary>
            public override bool CheckClose {
                get {
                    switch (StateIndex) {
                        case 0:
                        case 3:
                            return false;
                        default:
                            return true;
                    }
                }
            }

            public override PersonLib.PersonViewModel LastGenerated {
                [DebuggerNonUserCode()]
                get { return current; }
            }

            [DebuggerNonUserCode()]
            public override IEnumerator<PersonLib.PersonViewModel> GetFreshEnumerator() {
                return new EventBridge.PersonSequence(0, null, 0, null);
            }
        }

        [Serializable]
        internal class CurrentChangedAdder : FSharpFunc<EventHandler, Unit> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ListCollectionView eventTarget;

            internal CurrentChangedAdder(ListCollectionView eventTarget) {
                this.eventTarget = eventTarget;
            }

            /// <summary>
            /// Adds the delegate to the view's CurrentChanged, which the view raises when its
            /// current item moves.
            /// </summary>
            public override Unit Invoke(EventHandler eventDelegate) {
                this.eventTarget.CurrentChanged += eventDelegate;
                return null;
            }
        }

        [Serializable]
        internal class CurrentChangedRemover : FSharpFunc<EventHandler, Unit> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public ListCollectionView eventTarget;

            internal CurrentChangedRemover(ListCollectionView eventTarget) {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(EventHandler eventDelegate) {
                this.eventTarget.CurrentChanged -= eventDelegate;
                return null;
            }
        }

        [Serializable]
        [SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class EventArgsInvoker {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback;

            public EventArgsInvoker(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) {
                this.callback = callback;
            }

            /// <summary>
            /// Same role as PropertyChangedInvoker, for plain EventHandler events.
            /// </summary>
            internal void Invoke(object sender, EventArgs e) {
                FSharpFunc<object, EventArgs>.InvokeFast<Unit>(callback, sender, e);
            }
        }

        [Serializable]
        internal class EventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<EventArgs, Unit>>, EventHandler> {
            internal EventHandlerFactory() {
            }

            /// <summary>
            /// Turns a curried callback into the EventHandler passed to the CurrentChanged adder
            /// and remover.
            /// </summary>
            public override EventHandler Invoke(FSharpFunc<object, FSharpFunc<EventArgs, Unit>> callback) {
                return new EventHandler(new EventBridge.EventArgsInvoker(callback).Invoke);
            }
        }

        [Serializable]
        [SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
        internal sealed class SelectorChangedForwarder {
            public FSharpRef<PersonLib.PresonEditeViewModel> target;

            public SelectorChangedForwarder(FSharpRef<PersonLib.PresonEditeViewModel> target) {
                this.target = target;
            }

            /// <summary>
            /// Passes the view's sender and args to SelectorChanged on the view model in the
            /// reference cell, which the constructor fills before subscribing.
            /// </summary>
            internal void Invoke(object sender, EventArgs e) {
                LanguagePrimitives.IntrinsicFunctions.CheckThis<PersonLib.PresonEditeViewModel>(target.contents).SelectorChanged<object, EventArgs>(sender, e);
            }
        }
    }
}
