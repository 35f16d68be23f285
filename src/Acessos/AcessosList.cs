using System;
using Csla;
using FinanceiroLibrary.Parametros;
using PrincipalLibrary.Security;

namespace FinanceiroLibrary.Acessos
{
    [Serializable]
    public class AcessosList : ReadOnlyListBase<AcessosList, AcessosChild>
    {

        #region factory methods

        /// <summary>
        /// Every call builds a new list and checks each active access again, so cost grows with the
        /// number of accesses.
        /// </summary>
        public static AcessosList Get()
        {
            return new AcessosList();
        }

        #endregion

        private AcessosList()
        {
            PovoarListaAcessos();
        }

        private void PovoarListaAcessos()
        {
            var lista = AcessoViewListInfo.GetAcessosAtivos();

            double tempoDeResposta = 0;

            // Events stay off and the list is unlocked only while it is filled; both are restored
            // in reverse order at the end.
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            bool selecionado;
            Guid grupoUsuario = Principal.UserIdentity.GrupoGerencialId; //Busca o grupo gerencial do usuarios
            //Percorre a lista de acesso que esta no BD
            foreach (AcessoViewChildInfo item in lista)
            {
                //caso o acesso esteja disponível, adiciona o acesso com o tempo de resposta, se não,
                //adiciona o acesso com o tempo de resposta zerado (pois não está disponivel)
                if (DisponibilidadeAcesso.VerificarDisponibilidade(item.Endereco, out tempoDeResposta))
                {
                    // Selection is computed the same way in both branches, so an unavailable
                    // access can still be the selected one.
                    selecionado = Parametro.Parametros(grupoUsuario).FinanceiroAcessoId == item.Id;
                    Add(AcessosChild.New(item.Id, item.Nome, tempoDeResposta, selecionado));
                }
                else
                {
                    selecionado = Parametro.Parametros(grupoUsuario).FinanceiroAcessoId == item.Id;
                    // Zero is what makes TempoRespostaString show "Sem resposta".
                    Add(AcessosChild.New(item.Id, item.Nome, 0, selecionado));
                }
            }
            IsReadOnly = true;
            RaiseListChangedEvents = true;
        }
    }
}
