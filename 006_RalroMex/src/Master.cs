/*
 * Declares two enums in the RalroMex namespace. Action lists eleven named operations and CIBAction
 * lists R-prefixed and A-prefixed codes. Inside this namespace, Action resolves to this enum
 * rather than System.Action.
 */
using Microsoft.Win32;
using RestSharp;
using System;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;

namespace RalroMex
{
    public enum Action
    {
        Registration,
        Deregistration,
        BalanceInquiry,
        MobileFetch,
        ValidateLinkedAccount,
        BankStatement,
        TransactionInquiry,
        GenerateOTP,
        TransactionWithOTP,
        RegistrationStatus,
        TransactionWithToken
    }

    public enum CIBAction
    {
        R001,
        R002,
        R003,

        A001,
        A002,
        A003,
        A004,
        A005,
        A006
    }
}
