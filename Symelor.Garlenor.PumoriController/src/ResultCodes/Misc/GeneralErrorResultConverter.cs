/*
 * Holds the code-to-ExecutionResult table shared by every ResultConverter subclass. It covers
 * communication failures, cancellation, unspecified errors and permission denials, which get the
 * same general result whatever command raised them. The static constructor fills the table once
 * before first use. Convert reports a miss as null, so the caller can fall through to its own
 * table.
 */
using System;
using System.Collections.Generic;
using Symelor.Garlenor.DTO.Enumerations;

namespace Symelor.Garlenor.PumoriController.ResultCodes.Misc
{
    internal class GeneralErrorResultConverter
    {
        /// <summary>
        /// Static and filled only in the static constructor. A duplicate key passed to Add would
        /// throw there, and every later use of the type would fail with
        /// TypeInitializationException.
        /// </summary>
        private static readonly Dictionary<CommandResult, ExecutionResult> Results = new Dictionary<CommandResult, ExecutionResult>();

        static GeneralErrorResultConverter()
        {
            // Only CommunicationNotConnected maps to NotPlugged, and only user cancellation maps
            // to Aborted. The remaining communication and frame-structure codes collapse to
            // CommunicationError.
            Add(CommandResult.CommunicationNotConnected, ExecutionResult.NotPlugged);
            Add(CommandResult.CommunicationRetriesExceeded, ExecutionResult.CommunicationError);
            Add(CommandResult.CommunicationTimeoutExceeded, ExecutionResult.CommunicationError);
            Add(CommandResult.CommunicationWrongCrc, ExecutionResult.CommunicationError);
            Add(CommandResult.CommunicationInvalidValues, ExecutionResult.CommunicationError);
            Add(CommandResult.CommunicationCanceledByUser, ExecutionResult.Aborted);
            Add(CommandResult.InvalidConfirmationStructure, ExecutionResult.CommunicationError);
            Add(CommandResult.InvalidIndicationStructure, ExecutionResult.CommunicationError);
            Add(CommandResult.RequestedFrameNotAvailable, ExecutionResult.CommunicationError);
            Add(CommandResult.StringNotZeroTerminated, ExecutionResult.CommunicationError);
            Add(CommandResult.RemoteActuatorBusy, ExecutionResult.OtherError);
            Add(CommandResult.UndefinedError, ExecutionResult.OtherError);
            Add(CommandResult.UnspecifiedError, ExecutionResult.OtherError);
            Add(CommandResult.FileOverviewPermissionDenied, ExecutionResult.AccessDenied);
            Add(CommandResult.FileSystemPermissionDenied, ExecutionResult.AccessDenied);
            Add(CommandResult.ParameterPermissionDenied, ExecutionResult.AccessDenied);
            Add(CommandResult.ClockPermissionDenied, ExecutionResult.AccessDenied);
        }

        private static void Add(CommandResult commandResult, ExecutionResult generalResult)
        {
            Results.Add(commandResult, generalResult);
        }

        /// <summary>
        /// Returns null instead of a default value, so a miss is distinguishable from every
        /// ExecutionResult member. ResultConverter.Convert relies on that null to continue to its
        /// specific table.
        /// </summary>
        public static ExecutionResult? Convert(CommandResult commandResult)
        {
            if (Results.ContainsKey(commandResult))
            {
                return Results[commandResult];
            }
            return null;
        }
    }
}
