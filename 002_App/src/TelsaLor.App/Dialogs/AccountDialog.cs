/*
 * Lists the four results an account dialog can report.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.UI;
using TelsaLor.App.Services;

namespace TelsaLor.App.Dialogs;

public enum AccountDialogOutcome { None, Done, WantsSignup, WantsLogin }
