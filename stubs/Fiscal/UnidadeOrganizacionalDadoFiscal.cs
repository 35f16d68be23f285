// Stand-in for FiscalLibrary.UnidadesOrganizacionaisDadosFiscais.UnidadeOrganizacionalDadoFiscal of the maker's Fiscal
// module: an organisational unit's fiscal data (CNAE, service CNAE, main nature of operation), read from its table
// Fiscal_UnidadesOrganizacionaisDadosFiscais (stubs/database/).
using System;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;

namespace FiscalLibrary.UnidadesOrganizacionaisDadosFiscais
{
    [Serializable]
    public class UnidadeOrganizacionalDadoFiscal : ReadOnlyBase<UnidadeOrganizacionalDadoFiscal>
    {
        private Guid _unidadeOrganizacionalId;
        private Guid _cnaeId;
        private Guid _cnaeServicoId;
        private int _codigoNaturezaOperacaoPrincipal;

        private UnidadeOrganizacionalDadoFiscal() { }

        public Guid CnaeId { get { return _cnaeId; } }
        public Guid CnaeServicoId { get { return _cnaeServicoId; } }
        public int CodigoNaturezaOperacaoPrincipal { get { return _codigoNaturezaOperacaoPrincipal; } }

        protected override object GetIdValue() { return _unidadeOrganizacionalId; }

        /// <summary>The unit's fiscal data; a failure when the unit has none.</summary>
        public static Mensagem TryGet(Guid unidadeOrganizacionalId, out UnidadeOrganizacionalDadoFiscal businessObject)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = DataPortal.Fetch<UnidadeOrganizacionalDadoFiscal>(unidadeOrganizacionalId);
                if (businessObject._unidadeOrganizacionalId == Guid.Empty)
                    mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, "UnidadeOrganizacionalDadoFiscal"));
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }

        private void DataPortal_Fetch(Guid unidadeOrganizacionalId)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                cn.Open();
                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = "SELECT UnidadeOrganizacionalId, CnaeId, CnaeServicoId, CodigoNaturezaOperacaoPrincipal " +
                                     "FROM dbo.Fiscal_UnidadesOrganizacionaisDadosFiscais WHERE UnidadeOrganizacionalId = @Id";
                    cm.Parameters.AddWithValue("@Id", unidadeOrganizacionalId);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        if (!dr.Read()) return;
                        _unidadeOrganizacionalId = dr.GetGuid("UnidadeOrganizacionalId");
                        _cnaeId = dr.GetGuid("CnaeId");
                        _cnaeServicoId = dr.GetGuid("CnaeServicoId");
                        _codigoNaturezaOperacaoPrincipal = dr.GetInt32("CodigoNaturezaOperacaoPrincipal");
                    }
                }
            }
        }
    }
}
