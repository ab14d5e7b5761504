/*
 * Routes IPC requests to the actions of whichever application state is on top of a stack. States
 * push themselves in and pop themselves out. An incoming request dictionary is matched by its
 * ACTION name and IPC Version against the top state's actions, and the matching action's executor
 * produces the reply. When no version is given, or no state with actions is active, only the
 * GetActions listing is answered. Every other unmatched request gets the shared MethodNotFound
 * message.
 */
using Quavatia.ViewModels.SystemSpecific.QE;
using Quavatia.Models;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quavatia.Util;

namespace Quavatia.IPC
{
    public static class Controller
    {
        /// <summary>
        /// Shared by all callers; the top entry is the only state whose actions can run.
        /// </summary>
        private static Stack<IAppState> StateStack = new Stack<IAppState>();

        // current state is Head of our queue if not null
        private static IAppState CurrentState => StateStack.Count > 0 ? StateStack.Peek() : null;

        public static void Push(IAppState state) => StateStack.Push(state);

        /// <summary>
        /// Removes the top entry only when it is the given state, so a state that leaves out of
        /// order leaves the stack untouched.
        /// </summary>
        public static void Pop(IAppState state)
        {
            if (CurrentState == state)
                StateStack.Pop();
        }

        /// <summary>
        /// Processes incoming IPC request with name of action and possibly with Parameters.
        /// </summary>
        /// <param name="request">Dictionary object with request entries.</param>
        /// <returns>Returns result message.</returns>
        public static async Task<IPCMessage> ProcessIncomeRequests(Dictionary<string, object> request)
        {
            if (request.TryGetValue("ACTION", out object actionName))
            {
                // The else branch runs when any of these three checks fails, so GetActions is
                // served only then; with a version and an active state, GetActions must itself be
                // one of that state's actions.
                if (request.TryGetValue("IPC Version", out object introdVersion)
                        && CurrentState != null && CurrentState.Actions != null)
                {
                    IPCAction action = CurrentState.Actions
                        .FirstOrDefault(a => a.Name == (string)actionName
                                          && a.IntroductionVersion == (string)introdVersion);

                    if (action != null)
                    {
                        // A missing PARAMETERS entry leaves parameters null, which is passed to
                        // the action as is.
                        request.TryGetValue("PARAMETERS", out object parameters);
                        return await action.Execute(parameters);
                    }
                }
                else
                {
                    if ((string)actionName == "GetActions")
                        return GetCurrentStateActions();
                }
            }

            return IPCMessage.MethodNotFound;
        }

        public static IPCMessage GetCurrentStateActions()
        {
            var responseMessage = new IPCMessage(IPCStatus.OK);
            // Builds one block per introduction version, e.g. actions A and B in 1.0 and C in 1.1
            // give "\tINTRODUCED VERSION 1.0\n", A, a blank line, B, then a blank line and the 1.1
            // block holding C.
            responseMessage.Message.Add("Actions", CurrentState != null && CurrentState.Actions.Count > 0
                ? string.Join("\n\n", CurrentState.Actions
                                            .GroupBy(action => action.IntroductionVersion)
                                            .Select(group => "\tINTRODUCED VERSION " + group.Key + "\n" 
                                                            + string.Join("\n\n", group.Select(action => action.ToString()))
                                                        )
                             )
                : "No commands are available at this state of the Quavatia App.");
            return responseMessage;
        }
    }
}
