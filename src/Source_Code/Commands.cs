namespace SchLibGenerationTool
{
    using SchLibGenerationTool.SchLib;
    using SchLibGenerationTool.View;

    /// <summary>
    ///     Commands the host runs from its menu.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        ///     Opens the Symbol Wizard when the current view is a SchLib.
        /// </summary>
        public static void SymbolWizard()
        {
            var view = DXP.GlobalVars.Client.GetCurrentView();
            if (view == null || !view.IsSchLib())
            {
                return;
            }

            ViewLocator.ShowSymbolWizard();
        }
    }
}
