/*
 * Carries the inputs for a GSTR1 request as plain string properties: GSTIN, period, turnover
 * figures, database path, section name, client credentials, reference number and state code. It
 * holds no logic; callers fill it and read it.
 */
namespace MelriZo.Syderio_GSTR1
{
    class SYDERIO_GSP_Params_G1
    {
            public string Gstin
            {
                get;
                set;
            }
            public string FinancialPeriod
            {
                get;
                set;
            }
            /// <summary>
            /// Both turnover values are kept as text, so any numeric parsing or formatting is left
            /// to whichever code reads them.
            /// </summary>
            public string  GrossTurnover 
            {
                get;
                set;
            }
            public string Current_GrossTurnover
            {
                get;
                set;
            }
            public string DatabasePath
            {
                get;
                set;
            }
            public string ExportSectionName
            {
                get;
                set;
            }

            public string SubscriptionKey
            {
                get;
                set;
            }

            public string ReferenceNo
            {
                get;
                set;
            }
            public string ClientId
            {
                get;
                set;
            }
            public string ClientSecret
            {
                get;
                set;
            }

            public string StateCode
            {
                get;
                set;
            }
            public string m_GSP_ret_period
            {
                get;
                set;
            }       
         
    }
}
