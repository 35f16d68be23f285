// Stand-in for the OfxLibrary entities (OfxLibrary.Entities): a bank statement read from an OFX file (Extract), with
// its bank and account (BankInfo) and its transactions (Transaction, TransactionType), as the bank reconciliation
// (FinanceiroLibrary.ConciliacaoBancaria.Conciliacao) reads them. The library's callers take no file: the host
// program fills an Extract from the statement.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace OfxLibrary.Entities
{
    /// <summary>The kind of an OFX transaction (TRNTYPE).</summary>
    public enum TransactionType
    {
        CREDIT,
        DEBIT
    }

    /// <summary>The bank and account of a statement.</summary>
    [Serializable]
    public class BankInfo
    {
        public string BankID { get; set; }
        public string AccountID { get; set; }
    }

    /// <summary>A bank statement: its period, its bank and account, and its transactions.</summary>
    [Serializable]
    public class Extract
    {
        public Extract()
        {
            BankInfo = new BankInfo();
            Transactions = new List<Transaction>();
        }

        public DateTime DateStart { get; set; }
        public DateTime DateEnd { get; set; }
        public BankInfo BankInfo { get; set; }
        public IList<Transaction> Transactions { get; set; }
    }

    /// <summary>One line of a statement. The amount has no sign: Type tells a credit from a debit.</summary>
    [Serializable]
    public class Transaction
    {
        public DateTime DatePosted { get; set; }
        public string Memo { get; set; }
        public TransactionType Type { get; set; }
        public string CheckNum { get; set; }
        public decimal TransactionAmount { get; set; }
        public string FitID { get; set; }

        /// <summary>Identifies the transaction by its contents (SHA-1 in Base64 of its id, date, type, amount, memo and check number).</summary>
        public string Hash
        {
            get
            {
                var texto = string.Join("|", FitID, DatePosted.ToString("yyyyMMdd"), Type, TransactionAmount.ToString(System.Globalization.CultureInfo.InvariantCulture), Memo, CheckNum);
                using (var sha1 = new SHA1Managed())
                {
                    return Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(texto)));
                }
            }
        }
    }
}
