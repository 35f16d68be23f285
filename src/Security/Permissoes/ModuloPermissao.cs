using System.Collections.Generic;

namespace FinanceiroLibrary.Security.Permissoes
{
    /// <summary>
    /// Módulo do sistema com as permissões (papéis) de cada ação: visualizar, incluir, editar, excluir e executar.
    /// Um nome de permissão vazio indica que o módulo não possui a ação.
    /// </summary>
    public class ModuloPermissao
    {
        private string _menu = string.Empty;
        private string _modulo = string.Empty;
        /// <summary>
        /// Each action object is created once and kept for the module's lifetime. The name
        /// properties and ListaAcoes both work on these same instances, so flags set through
        /// ListaAcoes stay on the module.
        /// </summary>
        private ModuloPermissaoAcao _visualizar = new ModuloPermissaoAcao();
        private ModuloPermissaoAcao _incluir = new ModuloPermissaoAcao();
        private ModuloPermissaoAcao _editar = new ModuloPermissaoAcao();
        private ModuloPermissaoAcao _excluir = new ModuloPermissaoAcao();
        private ModuloPermissaoAcao _executar = new ModuloPermissaoAcao();

        public ModuloPermissao(string menu)
        {
            _menu = menu;
        }

        #region Propriedades

        public string Menu
        {
            get { return _menu; }
        }

        public string Modulo
        {
            get { return _modulo; }
            set { _modulo = value; }
        }

        public string VisualizarPermissaoNome
        {
            get { return _visualizar.Nome; }
            set { _visualizar.Nome = value; }
        }

        public string IncluirPermissaoNome
        {
            get { return _incluir.Nome; }
            set { _incluir.Nome = value; }
        }

        public string EditarPermissaoNome
        {
            get { return _editar.Nome; }
            set { _editar.Nome = value; }
        }

        public string ExcluirPermissaoNome
        {
            get { return _excluir.Nome; }
            set { _excluir.Nome = value; }
        }

        public string ExecutarPermissaoNome
        {
            get { return _executar.Nome; }
            set { _executar.Nome = value; }
        }

        /// <summary>
        /// As ações que o módulo possui (as de nome de permissão informado)
        /// </summary>
        public List<ModuloPermissaoAcao> ListaAcoes
        {
            get
            {
                List<ModuloPermissaoAcao> lista = new List<ModuloPermissaoAcao>();
                // The order is fixed: view, include, edit, delete, execute. A new list is built on
                // every read, but it holds the module's own action objects, not copies.
                foreach (ModuloPermissaoAcao acao in new ModuloPermissaoAcao[] { _visualizar, _incluir, _editar, _excluir, _executar })
                {
                    // A null name is stored as empty, so this one check drops both null and empty
                    // names.
                    if (acao.Nome != string.Empty)
                        lista.Add(acao);
                }
                return lista;
            }
        }

        #endregion
    }

    /// <summary>
    /// Ação de um módulo: a permissão (papel) que a concede, se o usuário atual pode alterá-la e se o perfil a possui
    /// </summary>
    public class ModuloPermissaoAcao
    {
        private string _nome = string.Empty;
        /// <summary>
        /// Starts as true, so every action can be changed unless a limitation pass turns it off.
        /// </summary>
        private bool _permiteAlterar = true;
        private bool _ativo;

        public string Nome
        {
            get { return _nome; }
            // Null is stored as empty, so an empty name alone means the module lacks the action.
            set { _nome = value ?? string.Empty; }
        }

        public bool PermiteAlterar
        {
            get { return _permiteAlterar; }
            set { _permiteAlterar = value; }
        }

        public bool Ativo
        {
            get { return _ativo; }
            set { _ativo = value; }
        }
    }
}
