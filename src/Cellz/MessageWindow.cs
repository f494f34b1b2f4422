/*
 * Shows a message in a ChildWindow that has no close button, with the text above an OK button, and
 * sets the window's DialogResult to true when OK is clicked. An F# async workflow is started right
 * away on the calling thread and waits for one Click on the button. ClickAdder, ClickRemover and
 * HandlerFactory let the F# event helpers attach and detach that handler. The content is built by
 * curried function objects that all share one ChildAdder, so the TextBlock and then the Button go
 * into the same StackPanel.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using System.Windows;
using System.Windows.Controls;

namespace Cellz
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static class MessageWindow
    {
        /// <summary>
        /// The caption is generic because it is only assigned to Title, and any value can go there.
        /// </summary>
        public static void show<TCaption>(string message, TCaption caption)
        {
            ChildWindow window = new ChildWindow
                                     {
                                         Title = caption,
                                         HasCloseButton = false
                                     };
            Button button = new Button
                                {
                                    Content = "OK"
                                };
            // The same builder is passed to ClickAwaiter and DialogConfirmHandler, so every step
            // of the click wait belongs to one async workflow.
            FSharpAsyncBuilder async = ExtraTopLevelOperators.DefaultAsyncBuilder;

            Microsoft.FSharp.Control.FSharpAsync<Microsoft.FSharp.Core.Unit> clickWait = async.Delay<Microsoft.FSharp.Core.Unit>(new MessageWindow.ClickAwaiter(window, button, async));
            // StartImmediate runs the workflow on this thread until its first wait, so the Click
            // handler is attached before the window is shown. The null means no cancellation token
            // is given, so the default one is used.
            Microsoft.FSharp.Control.FSharpAsync.StartImmediate(clickWait, null);

            // This one adder is shared by both builders, so each of them appends to whatever panel
            // it is handed.
            FSharpFunc<Panel, FSharpFunc<UIElement, Panel>> childAdder = new ChildAdder();
            PanelBuilder panelBuilder = new PanelBuilder(childAdder);
            StackPanelBuilder stackPanelBuilder = new StackPanelBuilder(childAdder);
            StackPanel stackPanel = new StackPanel { Orientation = Orientation.Vertical };
            TextBlock textBlock = new TextBlock { Text = message };
            // The inner call runs stackPanelBuilder(stackPanel)(textBlock), which adds the
            // TextBlock and returns the same StackPanel as a Panel. The outer call runs
            // panelBuilder on that panel with the button, so the button is added below the text
            // and the StackPanel becomes the window content.
            window.Content = FSharpFunc<Panel, Button>.InvokeFast<Panel>(panelBuilder, FSharpFunc<StackPanel, TextBlock>.InvokeFast<Panel>(stackPanelBuilder, stackPanel, textBlock), button);

            window.Show();
        }

        #region closure helper classes

        /// <summary>
        /// Turns a curried F# callback that takes a sender and event args into a method that a
        /// RoutedEventHandler delegate can point to.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Closure)]
        [Serializable]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        internal sealed class CallbackInvoker
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback;

            public CallbackInvoker(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
            {
                this.callback = callback;
            }

            internal void Invoke(object sender, System.Windows.RoutedEventArgs e)
            {
                // InvokeFast passes both arguments in one call instead of going through the
                // partial application of sender.
                FSharpFunc<object, RoutedEventArgs>.InvokeFast<Unit>(this.callback, sender, e);
            }
        }

        /// <summary>
        /// Holds the panel's appender that already has the panel applied and gives it a TextBlock,
        /// which a UIElement accepts.
        /// </summary>
        [Serializable]
        internal class TextBlockAppender : FSharpFunc<TextBlock, Panel>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<UIElement, Panel> childAppender;

            internal TextBlockAppender(FSharpFunc<UIElement, Panel> childAppender)
            {
                this.childAppender = childAppender;
            }

            /// <summary>
            /// The shared UIElement adder takes the TextBlock.
            /// </summary>
            public override Panel Invoke(TextBlock textBlock)
            {
                return this.childAppender.Invoke(textBlock);
            }
        }

        [Serializable]
        internal class HandlerFactory : FSharpFunc<FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>>, RoutedEventHandler>
        {
            internal HandlerFactory()
            {
            }

            public override RoutedEventHandler Invoke(FSharpFunc<object, FSharpFunc<RoutedEventArgs, Unit>> callback)
            {
                return new RoutedEventHandler(new CallbackInvoker(callback).Invoke);
            }
        }

        [Serializable]
        internal class StackPanelBuilder : FSharpFunc<StackPanel, FSharpFunc<TextBlock, Panel>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Panel, FSharpFunc<UIElement, Panel>> panelAppender;

            internal StackPanelBuilder(FSharpFunc<Panel, FSharpFunc<UIElement, Panel>> panelAppender)
            {
                this.panelAppender = panelAppender;
            }

            public override FSharpFunc<TextBlock, Panel> Invoke(StackPanel stackPanel)
            {
                // The StackPanel is passed as a Panel, so the shared adder returns the same panel
                // object after the child is added.
                FSharpFunc<UIElement, Panel> childAppender = this.panelAppender.Invoke(stackPanel);
                return new TextBlockAppender(childAppender);
            }
        }

        /// <summary>
        /// Builds the workflow body, which waits for the button's Click and then carries on in
        /// DialogConfirmHandler.
        /// </summary>
        internal class ClickAwaiter : FSharpFunc<Unit, FSharpAsync<Unit>>
        {
            public ChildWindow window;
            public Button button;
            public FSharpAsyncBuilder builder;

            internal ClickAwaiter(ChildWindow window, Button button, 
                FSharpAsyncBuilder builder)
            {
                this.window = window;
                this.button = button;
                this.builder = builder;
            }

            public override FSharpAsync<Unit> Invoke(Unit unitVar)
            {
                // AwaitEvent attaches a handler through ClickAdder and detaches it through
                // ClickRemover after the first Click. Bind then passes that click's
                // RoutedEventArgs to DialogConfirmHandler.
                return this.builder.Bind<System.Windows.RoutedEventArgs, Unit>(FSharpAsync.AwaitEvent<System.Windows.RoutedEventHandler, System.Windows.RoutedEventArgs>(RuntimeHelpers.CreateEvent<RoutedEventHandler, RoutedEventArgs>(new ClickAdder(this.button), new ClickRemover(this.button), new HandlerFactory()), null), new MessageWindow.DialogConfirmHandler(this.window, this.builder));
            }
        }

        internal class DialogConfirmHandler : FSharpFunc<RoutedEventArgs, FSharpAsync<Unit>>
        {
            public ChildWindow window;
            public FSharpAsyncBuilder builder;

            internal DialogConfirmHandler(ChildWindow window, FSharpAsyncBuilder builder)
            {
                this.window = window;
                this.builder = builder;
            }

            /// <summary>
            /// The click arguments are not used. Zero() ends the workflow with unit once
            /// DialogResult is set.
            /// </summary>
            public override FSharpAsync<Unit> Invoke(RoutedEventArgs args)
            {
                window.DialogResult = true;
                return this.builder.Zero();
            }
        }

        [Serializable]
        internal class ChildAdder : OptimizedClosures.FSharpFunc<Panel, UIElement, Panel>
        {
            internal ChildAdder()
            {
            }

            public override Panel Invoke(Panel panel, UIElement child)
            {
                panel.Children.Add(child);
                return panel;
            }
        }

        [Serializable]
        internal class PanelBuilder : FSharpFunc<Panel, FSharpFunc<Button, Panel>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<Panel, FSharpFunc<UIElement, Panel>> panelAppender;

            internal PanelBuilder(FSharpFunc<Panel, FSharpFunc<UIElement, Panel>> panelAppender)
            {
                this.panelAppender = panelAppender;
            }

            public override FSharpFunc<Button, Panel> Invoke(Panel panel)
            {
                FSharpFunc<UIElement, Panel> childAppender = this.panelAppender.Invoke(panel);
                return new ButtonAppender(childAppender);
            }
        }

        [Serializable]
        internal class ButtonAppender : FSharpFunc<Button, Panel>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<UIElement, Panel> childAppender;

            internal ButtonAppender(FSharpFunc<UIElement, Panel> childAppender)
            {
                this.childAppender = childAppender;
            }

            /// <summary>
            /// The shared UIElement adder takes the Button.
            /// </summary>
            public override Panel Invoke(Button button)
            {
                return childAppender.Invoke(button);
            }
        }

        internal class ClickAdder : FSharpFunc<RoutedEventHandler, Microsoft.FSharp.Core.Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Button eventTarget;

            internal ClickAdder(Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                this.eventTarget.Click += eventDelegate;
                // F# unit is represented as null, so null is the required return value.
                return null;
            }
        }

        internal class ClickRemover : FSharpFunc<RoutedEventHandler, Unit>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public Button eventTarget;

            internal ClickRemover(Button eventTarget)
            {
                this.eventTarget = eventTarget;
            }

            public override Unit Invoke(RoutedEventHandler eventDelegate)
            {
                // The delegate must be the same instance that ClickAdder attached, or the -=
                // removes nothing.
                this.eventTarget.Click -= eventDelegate;
                return null;
            }
        }

        #endregion
    }
}
