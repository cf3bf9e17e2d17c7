/*
 * Code-behind whose visibility handlers focus a combo box or text box once it becomes shown; the
 * text box handler also moves the caret to the end and refreshes a validation panel.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Components.Calendar.ModifySchedule.SpecialDays.ModifySpecialDay
{
  internal partial class ModifySpecialDayView
  {
    public ModifySpecialDayView()
    {
      InitializeComponent();
    }

    private void ComboboxVisibilityChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is ComboBox comboBox))
      {
        return;
      }

      if ((bool) e.NewValue)
      {
        comboBox.Focus();
      }
    }

    private void UIElement_OnIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(sender is TextBox textBox))
      {
        return;
      }

      if ((bool) e.NewValue)
      {
        textBox.Focus();
        // Puts the caret after the existing text, so typing appends to it.
        textBox.SelectionStart = textBox.Text.Length;
        // Queued on the dispatcher, so the panel's DataContext binding is re-read after the
        // current visibility change finishes.
        Dispatcher.BeginInvoke(new Action(() =>
        {
          SpecialDayNameValidationStackPanel.GetBindingExpression(DataContextProperty).UpdateTarget();
        }));
      }
    }
  }
}
