namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services.PluQueryProcessing
{
    internal enum PluQueryPreprocessingResult
    {
        Continue,
        StopPreprocessing
    }

    /// <summary>
    /// One step that reads the PLU search text and may rewrite the query in the context.
    /// </summary>
    internal interface IPluQueryPreprocessor
    {
        PluQueryPreprocessingResult Process(PluQueryPreprocessingContext context);
    }
}
