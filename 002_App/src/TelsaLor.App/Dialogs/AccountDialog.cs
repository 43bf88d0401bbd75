using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.UI;
using TelsaLor.App.Services;
using TelsaLor.Core.Briraria;

namespace TelsaLor.App.Dialogs;

public enum AccountDialogOutcome { None, Done, WantsSignup, WantsLogin }
