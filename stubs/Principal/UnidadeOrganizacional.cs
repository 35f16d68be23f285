// Stand-in for PrincipalLibrary.UnidadesOrganizacionais.UnidadeOrganizacional of the maker's Principal module: an
// organisational unit read from its table Principal_UnidadesOrganizacionais (stubs/database/).
using System;
using System.Data;
using CoreLibrary;
using Csla;
using Csla.Data;
using OtimizaCoreSF;

namespace PrincipalLibrary.UnidadesOrganizacionais
{
    [Serializable]
    public class UnidadeOrganizacional : ReadOnlyBase<UnidadeOrganizacional>
    {
        private Guid _id;
        private string _nomeRazaoSocial = string.Empty;

        private UnidadeOrganizacional() { }

        public Guid Id { get { return _id; } }
        public string NomeRazaoSocial { get { return _nomeRazaoSocial; } }

        protected override object GetIdValue() { return _id; }

        public static UnidadeOrganizacional Get(Guid id)
        {
            return DataPortal.Fetch<UnidadeOrganizacional>(id);
        }

        public static Mensagem TryGet(Guid id, out UnidadeOrganizacional businessObject)
        {
            var mensagem = new Mensagem();
            businessObject = null;
            try
            {
                businessObject = Get(id);
                if (businessObject._id == Guid.Empty)
                    mensagem = new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, "UnidadeOrganizacional"));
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
                    cm.CommandText = "SELECT Id, NomeRazaoSocial FROM dbo.Principal_UnidadesOrganizacionais WHERE Id = @Id";
                    cm.Parameters.AddWithValue("@Id", id);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        if (!dr.Read()) return;
                        _id = dr.GetGuid("Id");
                        _nomeRazaoSocial = dr.GetString("NomeRazaoSocial");
                    }
                }
            }
        }
    }
}
