// Stand-in for PrincipalLibrary.Contatos.Contato of the maker's Principal module: a contact (client or supplier) and
// its name, read from its table Principal_Contatos (stubs/database/), or a new one filled in by the caller (not saved here).
using System;
using System.Data;
using CoreLibrary;
using Csla.Data;
using OtimizaCoreSF;

namespace PrincipalLibrary.Contatos
{
    [Serializable]
    public class Contato
    {
        private Contato() { }

        public Guid Id { get; private set; }
        public bool Ativo { get; set; }
        public string CpfCnpj { get; set; }
        public string NomeRazaoSocial { get; set; }
        public string NomeFantasia { get; set; }
        public string NomeReferencia { get; set; }
        public string DocumentoNumero { get; set; }
        public string ContatoNome { get; set; }
        public string CargoContato { get; set; }
        public string Email { get; set; }
        public string Logradouro { get; set; }
        public string Numero { get; set; }
        public string Complemento { get; set; }
        public string Bairro { get; set; }
        public string Municipio { get; set; }
        public string UF { get; set; }
        public string Cep { get; set; }

        /// <summary>The street and number, as an address line.</summary>
        public string Endereco
        {
            get { return string.IsNullOrEmpty(Numero) ? Logradouro : Logradouro + ", " + Numero; }
        }

        /// <summary>A new contact, with every text empty.</summary>
        public static Contato New()
        {
            return new Contato
            {
                Id = Guid.NewGuid(), CpfCnpj = string.Empty, NomeRazaoSocial = string.Empty, NomeFantasia = string.Empty,
                NomeReferencia = string.Empty, DocumentoNumero = string.Empty, ContatoNome = string.Empty, CargoContato = string.Empty,
                Email = string.Empty, Logradouro = string.Empty, Numero = string.Empty, Complemento = string.Empty,
                Bairro = string.Empty, Municipio = string.Empty, UF = string.Empty, Cep = string.Empty
            };
        }

        /// <summary>The contact's name (company name); empty when there is no such contact.</summary>
        public static string ObterNome(Guid id)
        {
            using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
            {
                cn.Open();
                using (var cm = cn.CreateCommand())
                {
                    cm.CommandType = CommandType.Text;
                    cm.CommandText = "SELECT NomeRazaoSocial FROM dbo.Principal_Contatos WHERE Id = @Id";
                    cm.Parameters.AddWithValue("@Id", id);
                    return Convert.ToString(cm.ExecuteScalar()) ?? string.Empty;
                }
            }
        }

        public static Mensagem TryGet(Guid id, out Contato contato)
        {
            var mensagem = new Mensagem();
            contato = null;
            try
            {
                using (var cn = new OtmSqlConnection(CoreDatabase.PrincipalConnections))
                {
                    cn.Open();
                    using (var cm = cn.CreateCommand())
                    {
                        cm.CommandType = CommandType.Text;
                        cm.CommandText = "SELECT * FROM dbo.Principal_Contatos WHERE Id = @Id";
                        cm.Parameters.AddWithValue("@Id", id);
                        using (var dr = new SafeDataReader(cm.ExecuteReader()))
                        {
                            if (!dr.Read())
                                return new Mensagem(string.Format(MensagemErroSF.RegistroNaoEncontrado, "Contato"));
                            contato = new Contato
                            {
                                Id = dr.GetGuid("Id"), Ativo = dr.GetBoolean("Ativo"), CpfCnpj = dr.GetString("CpfCnpj"),
                                NomeRazaoSocial = dr.GetString("NomeRazaoSocial"), NomeFantasia = dr.GetString("NomeFantasia"),
                                NomeReferencia = dr.GetString("NomeReferencia"), DocumentoNumero = dr.GetString("DocumentoNumero"),
                                ContatoNome = dr.GetString("Nome"), CargoContato = dr.GetString("Cargo"), Email = dr.GetString("Email"),
                                Logradouro = dr.GetString("Logradouro"), Numero = dr.GetString("Numero"), Complemento = dr.GetString("Complemento"),
                                Bairro = dr.GetString("Bairro"), Municipio = dr.GetString("Municipio"), UF = dr.GetString("UF"), Cep = dr.GetString("Cep")
                            };
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ExceptionHandlerBlock.CatchGetBlock(ex, ref mensagem);
            }
            return mensagem;
        }
    }
}
