/*
 * Describes one IPC command: the name and introduction version that a request must match, a
 * delegate run with the request's parameters, and listing text from ToString, where the Input and
 * Returns lines appear only when set.
 */
namespace Quavatia.IPC
{
    public class IPCAction
    {
        public string Name { get; set; }
        public string Description { get; set; }
        public string IntroductionVersion { get; set; }
       
        public string ReturnFormat { get; set; }
        public string InputFormat { get; set; }

        public ExecuteMethod Execute { get; set; }

        public override string ToString() => "Action: " + Name + "\n"
                                         + "Description: " + Description
                                         + (!string.IsNullOrEmpty(InputFormat) ? "\n" + "Input: " + InputFormat : string.Empty)
                                         + (!string.IsNullOrEmpty(ReturnFormat) ? "\n" + "Returns: " + ReturnFormat : string.Empty);
    }
}
