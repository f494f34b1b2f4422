/*
 * Wraps WPF DataGrid events and a few helpers as F# function objects so F# code can call them. The
 * adder and remover classes attach or detach handlers on a given grid's KeyUp and LoadingRow
 * events. The factory classes turn a curried F# callback taking sender and args into a real .NET
 * delegate through a forwarder object. SaveLoadKeyHandler maps Ctrl+S and Ctrl+O to save and load
 * actions, and RowHeaderUpdater numbers rows from their data items. The remaining classes forward
 * error text to a view, build DataTemplates from XAML fragments, and apply curried string
 * functions one argument at a time.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Microsoft.FSharp.Core;

namespace UiBindings
{
  internal static class DataGridBindings
  {
    /// <summary>
    /// Applying this function subscribes the given handler to the stored grid's KeyUp event;
    /// KeyUpRemover undoes it.
    /// </summary>
    internal class KeyUpAdder : FSharpFunc<KeyEventHandler, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public DataGrid eventTarget;
      internal KeyUpAdder (DataGrid eventTarget)
      {
        this.eventTarget = eventTarget;
      }
      public override Unit Invoke (KeyEventHandler eventDelegate)
      {
        eventTarget.KeyUp += eventDelegate;
        // F# represents the unit value as null, so null is the normal result of every
        // unit-returning Invoke here.
        return null;
      }
    }

    /// <summary>
    /// Detaching works only with a delegate equal to the one attached. Two delegates made by
    /// KeyEventHandlerFactory from the same callback wrap different forwarder objects, so they do
    /// not match, and the original delegate must be kept to unsubscribe.
    /// </summary>
    internal class KeyUpRemover : FSharpFunc<KeyEventHandler, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public DataGrid eventTarget;
      internal KeyUpRemover (DataGrid eventTarget)
      {
        this.eventTarget = eventTarget;
      }
      public override Unit Invoke (KeyEventHandler eventDelegate)
      {
        eventTarget.KeyUp -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Holds a curried F# callback and exposes Invoke with the (sender, args) shape KeyEventHandler
    /// expects, so a method group on this object can become the delegate.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
    [System.Runtime.CompilerServices.SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class KeyEventForwarder
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<KeyEventArgs, Microsoft.FSharp.Core.Unit>> callback;
      public KeyEventForwarder (FSharpFunc<object, FSharpFunc<KeyEventArgs, Microsoft.FSharp.Core.Unit>> callback)
      {
        this.callback = callback;
      }
      internal void Invoke(object sender, KeyEventArgs e)
      {
        // InvokeFast passes sender and args to the two-step curried callback in one call instead
        // of applying them one at a time.
        Microsoft.FSharp.Core.FSharpFunc<object, System.Windows.Input.KeyEventArgs>.InvokeFast<Microsoft.FSharp.Core.Unit>(this.callback, sender, e);
      }
    }

    /// <summary>
    /// Turns a curried key callback into a KeyEventHandler. Each call allocates a new forwarder, so
    /// each result is a distinct delegate.
    /// </summary>
    [System.Serializable]
    internal class KeyEventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<KeyEventArgs, Microsoft.FSharp.Core.Unit>>, KeyEventHandler>
    {
      internal KeyEventHandlerFactory() {}
      public override KeyEventHandler Invoke(FSharpFunc<object, FSharpFunc<KeyEventArgs, Microsoft.FSharp.Core.Unit>> callback)
      {
        return new KeyEventHandler(new DataGridBindings.KeyEventForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// Key handler that runs the save action on Ctrl+S and the load action on Ctrl+O; any other key
    /// returns unit and leaves the event unhandled.
    /// </summary>
    [System.Serializable]
    internal class SaveLoadKeyHandler : Microsoft.FSharp.Core.FSharpFunc<System.Windows.Input.KeyEventArgs, Microsoft.FSharp.Core.Unit>
    {
      public FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> save;
      public FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> load;
      internal SaveLoadKeyHandler (FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> save, FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit> load)
      {
        this.save   = save;
        this.load   = load;
      }
      public override Microsoft.FSharp.Core.Unit Invoke(KeyEventArgs e)
      {
        if (e.Key == Key.S) {
          // The modifier test is exact equality. Ctrl+Shift+S gives Control|Shift, which is not
          // equal to Control, so it does nothing.
          if (Keyboard.Modifiers == ModifierKeys.Control) {
            // The event is marked handled before save runs, so it stays handled even if save
            // throws, and later handlers that skip handled events do not see it.
            e.Handled = true;
            this.save.Invoke(null);
          }
        }
        
        if (e.Key == Key.O) {
          if (Keyboard.Modifiers == ModifierKeys.Control) {
            e.Handled = true;
            // Returns the load action's result directly. The Ctrl+S branch falls through to this
            // check, fails it because the key is S, and ends at the final return.
            return this.load.Invoke(null);
          }
        }
        
        return null;
      }
    }

    /// <summary>
    /// Applying this function subscribes the given handler to the stored grid's LoadingRow event.
    /// </summary>
    internal class LoadingRowAdder : Microsoft.FSharp.Core.FSharpFunc<System.EventHandler<System.Windows.Controls.DataGridRowEventArgs>, Microsoft.FSharp.Core.Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public DataGrid eventTarget;
      internal LoadingRowAdder (DataGrid eventTarget)
      {
        this.eventTarget = eventTarget;
      }
      public override Unit Invoke (EventHandler<DataGridRowEventArgs> eventDelegate)
      {
        eventTarget.LoadingRow += eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Removes a LoadingRow handler. As with KeyUp, only the same delegate that was added is
    /// removed; a fresh one from RowEventHandlerFactory will not match.
    /// </summary>
    internal class LoadingRowRemover : Microsoft.FSharp.Core.FSharpFunc<System.EventHandler<System.Windows.Controls.DataGridRowEventArgs>, Microsoft.FSharp.Core.Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public DataGrid eventTarget;
      internal LoadingRowRemover (DataGrid eventTarget)
      {
        this.eventTarget = eventTarget;
      }
      public override Unit Invoke (EventHandler<DataGridRowEventArgs> eventDelegate)
      {
        eventTarget.LoadingRow -= eventDelegate;
        return null;
      }
    }

    /// <summary>
    /// Adapts a curried F# row callback to the (sender, DataGridRowEventArgs) signature that
    /// EventHandler&lt;DataGridRowEventArgs&gt; needs.
    /// </summary>
    [System.Serializable]
    [System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Auto, CharSet=System.Runtime.InteropServices.CharSet.Auto)]
    [System.Runtime.CompilerServices.SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class RowEventForwarder
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<object, FSharpFunc<DataGridRowEventArgs, Microsoft.FSharp.Core.Unit>> callback;
      public RowEventForwarder (FSharpFunc<object, FSharpFunc<DataGridRowEventArgs, Microsoft.FSharp.Core.Unit>> callback)
      {
        this.callback = callback;
      }
      internal void Invoke(object sender, DataGridRowEventArgs e)
      {
        Microsoft.FSharp.Core.FSharpFunc<object, System.Windows.Controls.DataGridRowEventArgs>.InvokeFast<Microsoft.FSharp.Core.Unit>(this.callback, sender, e);
      }
    }

    /// <summary>
    /// Builds a new row-event delegate around a new forwarder on each call, so results for the same
    /// callback are not equal.
    /// </summary>
    [System.Serializable]
    internal class RowEventHandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<DataGridRowEventArgs, Microsoft.FSharp.Core.Unit>>, EventHandler<DataGridRowEventArgs>>
    {
      internal RowEventHandlerFactory() {}
      public override EventHandler<DataGridRowEventArgs> Invoke(FSharpFunc<object, FSharpFunc<DataGridRowEventArgs, Microsoft.FSharp.Core.Unit>> callback)
      {
        return new EventHandler<DataGridRowEventArgs>(new DataGridBindings.RowEventForwarder(callback).Invoke);
      }
    }

    /// <summary>
    /// LoadingRow callback that writes each row's index into its header as the grid prepares the
    /// row.
    /// </summary>
    [System.Serializable]
    internal class RowHeaderUpdater : Microsoft.FSharp.Core.FSharpFunc<System.Windows.Controls.DataGridRowEventArgs, Microsoft.FSharp.Core.Unit>
    {
      internal RowHeaderUpdater() {}
      public override Microsoft.FSharp.Core.Unit Invoke(DataGridRowEventArgs e)
      {
        // The row's DataContext must be a Cellz.Row. Any other type makes the unbox throw and the
        // header stays unset.
        Cellz.Row row = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions.UnboxGeneric<Cellz.Row>(e.Row.DataContext);
        // Index is boxed into the header object. A row with Index 4 shows 4 in its header.
        e.Row.Header = row.Index;
        return null;
      }
    }

    /// <summary>
    /// Passes each message it receives to the stored view's showError, so the view can be handed to
    /// F# code as a plain string-to-unit function.
    /// </summary>
    [System.Serializable]
    internal class ErrorMessageForwarder : FSharpFunc<string, Unit>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Cellz.View View;
      internal ErrorMessageForwarder (Cellz.View view)
      {
        this.View = view;
      }
      public override Unit Invoke(string message)
      {
        this.View.showError(message);
        return null;
      }
    }

    /// <summary>
    /// Delegates a one-argument string function unchanged. StringFunctionCurry1 returns it as the
    /// second stage after the first argument is applied.
    /// </summary>
    [System.Serializable]
    internal class StringFunctionAdapter : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunction;
      internal StringFunctionAdapter (FSharpFunc<string, string> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }
      public override string Invoke(string arg)
      {
        return this.InnerFunction.Invoke(arg);
      }
    }

    /// <summary>
    /// Applies the first string to a two-argument curried function and wraps the remaining
    /// one-argument function in StringFunctionAdapter. DataTemplateLoader passes both strings
    /// through InvokeFast.
    /// </summary>
    [System.Serializable]
    internal class StringFunctionCurry1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;
      internal StringFunctionCurry1 (FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.InnerFunction.Invoke(arg);
        return new DataGridBindings.StringFunctionAdapter(next);
      }
    }

    /// <summary>
    /// Turns a XAML fragment into a DataTemplate by wrapping it in a DataTemplate root element that
    /// declares the WPF presentation namespace, then parsing the result.
    /// </summary>
    [System.Serializable]
    internal class DataTemplateLoader : FSharpFunc<string, DataTemplate>
    {
      internal DataTemplateLoader() {}
      public override DataTemplate Invoke(string s)
      {
        string   xmlns = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
        // The format takes two strings: the first fills the xmlns attribute and the second goes
        // between the tags unescaped. The fragment must therefore be valid XAML content, for
        // example a single TextBlock element.
        FSharpFunc<string, FSharpFunc<string, string>> format
          = Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat< FSharpFunc<string, FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("<DataTemplate xmlns='%s'>%s</DataTemplate>"));
        // For s = "<TextBlock/>" the parsed text is a DataTemplate root with the namespace
        // attribute enclosing that TextBlock. Malformed markup makes the parse throw, and the cast
        // always succeeds on a successful parse because the root is fixed as DataTemplate.
        return (DataTemplate)XamlReader.Load(FSharpFunc<string, string>.InvokeFast<string>(new DataGridBindings.StringFunctionCurry1(format), xmlns, s));
      }
    }

    /// <summary>
    /// Final one-argument stage of the StringFunctionCurry6 to StringFunctionCurry2 chain; it
    /// delegates straight to the wrapped function.
    /// </summary>
    [System.Serializable]
    internal class StringFunctionAdapter2 : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunction;
      internal StringFunctionAdapter2 (FSharpFunc<string, string> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }
      public override string Invoke(string arg)
      {
        return this.InnerFunction.Invoke(arg);
      }
    }

    /// <summary>
    /// Applies the first of two strings and returns the rest wrapped in StringFunctionAdapter2.
    /// </summary>
    [System.Serializable]
    internal class StringFunctionCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> InnerFunction;
      internal StringFunctionCurry2 (FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }
      public override FSharpFunc<string, string> Invoke(string arg)
      {
        FSharpFunc<string, string> next = this.InnerFunction.Invoke(arg);
        return new DataGridBindings.StringFunctionAdapter2(next);
      }
    }

    /// <summary>
    /// Applies the first of three strings and hands the remaining two-argument function to
    /// StringFunctionCurry2.
    /// </summary>
    [System.Serializable]
    internal class StringFunctionCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> InnerFunction;
      internal StringFunctionCurry3 (FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, string>> next = this.InnerFunction.Invoke(arg);
        return new DataGridBindings.StringFunctionCurry2(next);
      }
    }

    /// <summary>
    /// Applies the first of four strings and hands the remaining three-argument function to
    /// StringFunctionCurry3.
    /// </summary>
    [System.Serializable]
    internal class StringFunctionCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> InnerFunction;
      internal StringFunctionCurry4 (FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.InnerFunction.Invoke(arg);
        return new DataGridBindings.StringFunctionCurry3(next);
      }
    }

    /// <summary>
    /// Applies the first of five strings and hands the remaining four-argument function to
    /// StringFunctionCurry4.
    /// </summary>
    [System.Serializable]
    internal class StringFunctionCurry5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> InnerFunction;
      internal StringFunctionCurry5 (FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = this.InnerFunction.Invoke(arg);
        return new DataGridBindings.StringFunctionCurry4(next);
      }
    }

    /// <summary>
    /// Top of a chain for a six-string curried function. Each Invoke applies one argument and wraps
    /// what remains in the class one level lower, so after six calls through Curry5, Curry4,
    /// Curry3, Curry2 and Adapter2 the inner function yields its string.
    /// </summary>
    [System.Serializable]
    internal class StringFunctionCurry6 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> InnerFunction;
      internal StringFunctionCurry6 (FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> innerFunction)
      {
        this.InnerFunction = innerFunction;
      }
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = this.InnerFunction.Invoke(arg);
        return new DataGridBindings.StringFunctionCurry5(next);
      }
    }
  }
}
