/*
 * Two translation action kinds, internal by default access, numbered from zero.
 */
namespace Mivotor.DDK.V2.VVWD.EditorPlugIn.MethodTransfer
{
    enum TranslationActionTypes
    {
        CorrectResponseTimeByFactor,
        RemoveDcrTcPwAfterInstrumentSetupStage,
    }
}
