/*
 * Pairs a template, given as text or as a file path, with a decoded time-stamp response.
 */
namespace TimeStampingClientServices
{
    class TSPInfoTemplate
    {
        private string fillTemplate(string template, TSR stamp) {
            return null;
        }

        private void fillTemplate(string templatePath, TSR stamp, string outputPath) {

        }

    }
}
