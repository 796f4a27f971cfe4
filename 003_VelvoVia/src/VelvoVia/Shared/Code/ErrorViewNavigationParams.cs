/*
 * Pairs an app start error with an optional extra message string.
 */
using VelvoVia;

namespace VelvoVia
{
    public class ErrorViewNavigationParams
    {
        public AppStartError Error { get; set; }
        public string AdditionalErrorMessage { get; set; }
    }
}
