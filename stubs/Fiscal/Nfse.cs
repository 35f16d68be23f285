// Stand-in for FiscalLibrary.NotaFiscal of the maker's Fiscal module: an electronic service invoice (NFS-e) with its
// registration status, read from its table Fiscal_Nfse (stubs/database/), and the status names and codes.
using System;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;

namespace FiscalLibrary.NotaFiscal
{
    /// <summary>Where the invoice stands at the city hall (code in Fiscal_Nfse.StatusRegistro: N, R, G, C).</summary>
    public enum NfseStatusRegistro
    {
        NaoRegistrado,
        Registrado,
        Negado,
        Cancelado
    }

    public static class NfseStatusRegistroListValue
    {
        private static readonly string[] Codigos = { "N", "R", "G", "C" };
        private static readonly string[] Nomes = { "Não registrada", "Registrada", "Negada", "Cancelada" };

        public static string GetName(NfseStatusRegistro status)
        {
            return Nomes[(int)status];
        }

        /// <summary>The status of a code; an unknown or empty code is NaoRegistrado.</summary>
        public static NfseStatusRegistro GetTipo(string codigo)
        {
            var indice = Array.IndexOf(Codigos, (codigo ?? string.Empty).Trim());
            return indice < 0 ? NfseStatusRegistro.NaoRegistrado : (NfseStatusRegistro)indice;
        }
    }

    [Serializable]
    public class Nfse : ReadOnlyBase<Nfse>
    {
        private Guid _id;
        private NfseStatusRegistro _statusRegistro;

        private Nfse() { }

        public Guid Id { get { return _id; } }
        public NfseStatusRegistro StatusRegistro { get { return _statusRegistro; } }

        protected override object GetIdValue() { return _id; }

        public static Mensagem TryGet(Guid id, out Nfse businessObject, bool verificarHasData)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = DataPortal.Fetch<Nfse>(id);
                if (verificarHasData && !businessObject.HasData)
                    mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, "Nfse"));
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        private void DataPortal_Fetch(Guid id)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                cn.Open();
                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = "SELECT Id, StatusRegistro FROM dbo.Fiscal_Nfse WHERE Id = @Id";
                    cm.Parameters.AddWithValue("@Id", id);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        if (!ReadData(dr)) return;
                        _id = dr.GetGuid("Id");
                        _statusRegistro = NfseStatusRegistroListValue.GetTipo(dr.GetString("StatusRegistro"));
                    }
                }
            }
        }
    }
}
