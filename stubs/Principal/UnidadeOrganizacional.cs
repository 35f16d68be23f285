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
        private string _nomeFantasia = string.Empty;
        private Guid _grupoGerencialId;
        private string _cpfCnpj = string.Empty;
        private byte[] _logomarca;
        private string _logradouro = string.Empty;
        private string _numero = string.Empty;
        private string _complemento = string.Empty;
        private string _bairro = string.Empty;
        private string _municipio = string.Empty;
        private string _uf = string.Empty;
        private string _cep = string.Empty;
        private bool _ativo;

        private UnidadeOrganizacional() { }

        public Guid Id { get { return _id; } }
        public string NomeRazaoSocial { get { return _nomeRazaoSocial; } }
        public string NomeFantasia { get { return _nomeFantasia; } }
        public Guid GrupoGerencialId { get { return _grupoGerencialId; } }
        public string CpfCnpj { get { return _cpfCnpj; } }
        public byte[] Logomarca { get { return _logomarca; } }
        public string Logradouro { get { return _logradouro; } }
        public string Numero { get { return _numero; } }
        public string Complemento { get { return _complemento; } }
        public string Bairro { get { return _bairro; } }
        public string Municipio { get { return _municipio; } }
        public string Uf { get { return _uf; } }
        public string Cep { get { return _cep; } }
        public bool Ativo { get { return _ativo; } }

        /// <summary>The trade name, or the company name when the unit has none.</summary>
        public string NomeFantasiaOuRazaoSocial
        {
            get { return string.IsNullOrEmpty(_nomeFantasia) ? _nomeRazaoSocial : _nomeFantasia; }
        }

        /// <summary>The user may see the unit: holds the role Principal_UnidadeOrganizacionalGet_{id}.</summary>
        public static bool CanGetObject(Guid id)
        {
            return ApplicationContext.User.IsInRole(string.Format("Principal_UnidadeOrganizacionalGet_{0}", id));
        }

        /// <summary>The unit's trade name (or company name); empty when there is no such unit.</summary>
        public static string ObterNomeFantasia(Guid id)
        {
            UnidadeOrganizacional unidade;
            return TryGet(id, out unidade).Sucesso ? unidade.NomeFantasiaOuRazaoSocial : string.Empty;
        }

        /// <summary>The unit's trade name (or company name); empty when there is no such unit.</summary>
        public static string ObterNome(Guid id)
        {
            return ObterNomeFantasia(id);
        }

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
                    cm.CommandText = "SELECT * FROM dbo.Principal_UnidadesOrganizacionais WHERE Id = @Id";
                    cm.Parameters.AddWithValue("@Id", id);
                    using (var dr = new SafeDataReader(cm.ExecuteReader()))
                    {
                        if (!dr.Read()) return;
                        _id = dr.GetGuid("Id");
                        _nomeRazaoSocial = dr.GetString("NomeRazaoSocial");
                        _nomeFantasia = dr.GetString("NomeFantasia");
                        _grupoGerencialId = dr.GetGuid("GrupoGerencialId");
                        _cpfCnpj = dr.GetString("CpfCnpj");
                        _logomarca = dr["Logomarca"] as byte[];
                        _logradouro = dr.GetString("Logradouro");
                        _numero = dr.GetString("Numero");
                        _complemento = dr.GetString("Complemento");
                        _bairro = dr.GetString("Bairro");
                        _municipio = dr.GetString("Municipio");
                        _uf = dr.GetString("Uf");
                        _cep = dr.GetString("Cep");
                        _ativo = dr.GetBoolean("Ativo");
                    }
                }
            }
        }
    }
}
