namespace FinanceiroLibrary.Lancamentos { public enum LancamentoTipoEnum { Credito, Debito } }
