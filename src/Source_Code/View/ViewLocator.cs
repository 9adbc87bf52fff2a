namespace SchLibGenerationTool.View
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Forms;

    using SchLibGenerationTool.Common;
    using SchLibGenerationTool.Import.View;
    using SchLibGenerationTool.Import.ViewModel;
    using SchLibGenerationTool.ViewModel;
    using SchLibGenerationTool.Source_Code.View;

    /// <summary>
    ///     Singleton that shows dialogs.
    /// </summary>
    public static class ViewLocator
    {
        /// <summary>
        ///     Remembers the column assignments from the initial import wizard.
        /// </summary>
        private static Dictionary<string, int> lastPositionColumns;

        /// <summary>
        ///     Shows the <see cref="ImportWizardForm" />
        ///     from the importer.
        /// </summary>
        /// <returns>
        ///     <see cref="LineValuesCollection" /> of the values from the form.
        /// </returns>
        public static LineValuesCollection ShowDialogImportWizard()
        {
            var form = new ImportWizardForm();
            var viewModel = new PinImportWizardViewModel();
            viewModel.SetLastPositionColumns(lastPositionColumns);
            var clipboard = new ClipboardProvider();

            if (clipboard.ContainsText())
            {
                viewModel.InputData = clipboard.GetText();
            }

            form.Init(viewModel);

            if (form.ShowDialog() == DialogResult.OK)
            {
                lastPositionColumns = viewModel.PositionColumns;
                return viewModel.Lines;
            }

            return null;
        }

        /// <summary>
        ///     Shows the <see cref="SymbolWizardForm" />.
        /// </summary>
        public static void ShowSymbolWizard()
        {
            var form = new SymbolWizardForm();
            form.ShowDialog();
        }
    }
}
