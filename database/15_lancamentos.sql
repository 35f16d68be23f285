-- Financial entries (Lancamento): the table, the procedures that the attribute-driven Lancamento calls (one @parameter
-- per property), and the views of the descriptions and deletion reasons used on entries. The view that the entry lists
-- and searches read, Financeiro_Lancamentos_View, shows the entries' boletos and NFS-e: it is in 17_boletos.sql.

CREATE TABLE Financeiro_Lancamentos (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    Sequencia BIGINT NOT NULL AUTO_INCREMENT UNIQUE,
    ContaControleId CHAR(36) NOT NULL,
    ContaControleDestinoId CHAR(36) NULL,
    LancamentoTipo CHAR(1) NOT NULL,
    Data DATETIME NOT NULL,
    CompetenciaData DATETIME NULL,
    Descricao VARCHAR(255) NOT NULL DEFAULT '',
    DescricaoPadrao TINYINT(1) NOT NULL DEFAULT 0,
    Referencia VARCHAR(50) NOT NULL DEFAULT '',
    Observacoes TEXT NOT NULL DEFAULT '',
    VerObservacoes TINYINT(1) NOT NULL DEFAULT 0,
    DocumentoTipo CHAR(36) NULL,
    DocumentoNumero VARCHAR(50) NOT NULL DEFAULT '',
    NotaFiscalNumero VARCHAR(50) NOT NULL DEFAULT '',
    ValorBruto DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorRetencoes DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorDescontos DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorMultaJuros DECIMAL(18,2) NOT NULL DEFAULT 0,
    Valor DECIMAL(18,2) NOT NULL DEFAULT 0,
    ValorPrevisto TINYINT(1) NOT NULL DEFAULT 0,
    PlanoContaId CHAR(36) NULL,
    CentroCustoId CHAR(36) NULL,
    ContatoId CHAR(36) NULL,
    ContratoId CHAR(36) NULL,
    MedicaoId CHAR(36) NULL,
    Verificado TINYINT(1) NOT NULL DEFAULT 0,
    Confirmado TINYINT(1) NOT NULL DEFAULT 0,
    MovimentacaoInterna TINYINT(1) NOT NULL DEFAULT 0,
    ContaCapitalOrigemId CHAR(36) NULL,
    ContaCapitalDestinoId CHAR(36) NULL,
    TransferenciaNumero CHAR(36) NULL,
    Banco VARCHAR(50) NOT NULL DEFAULT '',
    Agencia VARCHAR(50) NOT NULL DEFAULT '',
    Conta VARCHAR(50) NOT NULL DEFAULT '',
    ChequeNumero VARCHAR(50) NOT NULL DEFAULT '',
    AdicionalCobranca DECIMAL(18,2) NOT NULL DEFAULT 0,
    CobrancaProximoContatoData DATETIME NULL,
    CobrancaSituacao VARCHAR(255) NOT NULL DEFAULT '',
    NumeroRenegociacoes INT NOT NULL DEFAULT 0,
    EmailEnviado TINYINT(1) NOT NULL DEFAULT 0,
    EmailEnviadoDataHora DATETIME NULL,
    NumeroPedido VARCHAR(50) NOT NULL DEFAULT '',
    SistemaRemoto VARCHAR(20) NULL,
    InformacaoFaturamento VARCHAR(255) NOT NULL DEFAULT '',
    ConciliacaoTransacaoHash VARCHAR(255) NOT NULL DEFAULT '',
    Excluido TINYINT(1) NOT NULL DEFAULT 0,
    MotivoExclusao VARCHAR(255) NOT NULL DEFAULT '',
    MotivoExclusaoPadrao TINYINT(1) NOT NULL DEFAULT 0,
    EntradaDataHora DATETIME NULL,
    EntradaUsuario VARCHAR(50) NOT NULL DEFAULT '',
    UltimaAlteracaoDataHora DATETIME NULL,
    UltimaAlteracaoUsuario VARCHAR(50) NOT NULL DEFAULT '',
    KEY IX_Financeiro_Lancamentos_ContaControleId_Data (ContaControleId, Data),
    CONSTRAINT FK_Financeiro_Lancamentos_Financeiro_Contas_ContaControleId FOREIGN KEY (ContaControleId) REFERENCES Financeiro_Contas (Id),
    CONSTRAINT FK_Financeiro_Lancamentos_Principal_Contatos FOREIGN KEY (ContatoId) REFERENCES Principal_Contatos (Id),
    CONSTRAINT FK_Financeiro_Lancamentos_Financeiro_Contratos FOREIGN KEY (ContratoId) REFERENCES Financeiro_Contratos (Id),
    CONSTRAINT FK_Financeiro_Lancamentos_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoId) REFERENCES Financeiro_CentrosCustos (Id),
    CONSTRAINT FK_Financeiro_Lancamentos_Financeiro_PlanoContas FOREIGN KEY (PlanoContaId) REFERENCES Financeiro_PlanoContas (Id)
);

-- Saved transfers between two accounts (Transferencia): what Transferir turns into a debit and a credit.
CREATE TABLE Financeiro_Transferencias (
    Id CHAR(36) NOT NULL PRIMARY KEY,
    GrupoGerencialId CHAR(36) NOT NULL,
    Nome VARCHAR(50) NOT NULL,
    ContaDe CHAR(36) NOT NULL,
    CentroCustoDeId CHAR(36) NULL,
    PlanoContaDeId CHAR(36) NULL,
    DescricaoDe VARCHAR(255) NOT NULL,
    ContaPara CHAR(36) NOT NULL,
    CentroCustoParaId CHAR(36) NULL,
    PlanoContaParaId CHAR(36) NULL,
    DescricaoPara VARCHAR(255) NOT NULL,
    UnidadeOrganizacionalOrigem CHAR(36) NOT NULL,
    UnidadeOrganizacionalDestino CHAR(36) NOT NULL,
    RegistroVersao BINARY(8) NOT NULL,
    CONSTRAINT IX_Financeiro_Transferencias_GrupoGerencial_Nome UNIQUE (GrupoGerencialId, Nome),
    CONSTRAINT FK_Financeiro_Transferencias_Financeiro_Contas_ContaDe FOREIGN KEY (ContaDe) REFERENCES Financeiro_Contas (Id),
    CONSTRAINT FK_Financeiro_Transferencias_Financeiro_Contas_ContaPara FOREIGN KEY (ContaPara) REFERENCES Financeiro_Contas (Id),
    CONSTRAINT FK_Financeiro_Transferencias_Financeiro_CentrosCustos FOREIGN KEY (CentroCustoDeId) REFERENCES Financeiro_CentrosCustos (Id),
    CONSTRAINT FK_Financeiro_Transferencias_Financeiro_CentrosCustos1 FOREIGN KEY (CentroCustoParaId) REFERENCES Financeiro_CentrosCustos (Id),
    CONSTRAINT FK_Financeiro_Transferencias_Financeiro_PlanoContas FOREIGN KEY (PlanoContaDeId) REFERENCES Financeiro_PlanoContas (Id),
    CONSTRAINT FK_Financeiro_Transferencias_Financeiro_PlanoContas1 FOREIGN KEY (PlanoContaParaId) REFERENCES Financeiro_PlanoContas (Id),
    CONSTRAINT FK_Financeiro_Transferencias_Principal_GruposGerenciais FOREIGN KEY (GrupoGerencialId) REFERENCES Principal_GruposGerenciais (Id),
    CONSTRAINT FK_Financeiro_Transferencias_Principal_UnidadesOrganizacionais FOREIGN KEY (UnidadeOrganizacionalOrigem) REFERENCES Principal_UnidadesOrganizacionais (Id),
    CONSTRAINT FK_Financeiro_Transferencias_Principal_UnidadesOrganizacionais1 FOREIGN KEY (UnidadeOrganizacionalDestino) REFERENCES Principal_UnidadesOrganizacionais (Id)
);

-- The descriptions used on entries; each with whether it is a standard one and whether all its entries are deleted.
CREATE VIEW Financeiro_LancamentosDescricao_View AS
SELECT DISTINCT l.Descricao FROM Financeiro_Lancamentos l WHERE l.Excluido = 0;

CREATE VIEW Financeiro_LancamentosDescricaoPadrao_View AS
SELECT l.Descricao, MAX(l.DescricaoPadrao) AS DescricaoPadrao, MIN(l.Excluido) AS Excluido
FROM Financeiro_Lancamentos l GROUP BY l.Descricao;

-- The reasons given for deleting entries; each with whether it is a standard one.
CREATE VIEW Financeiro_LancamentosMotivoExclusaoPadrao_View AS
SELECT l.MotivoExclusao, MAX(l.MotivoExclusaoPadrao) AS MotivoExclusaoPadrao
FROM Financeiro_Lancamentos l WHERE l.MotivoExclusao <> '' GROUP BY l.MotivoExclusao;

DELIMITER //

CREATE PROCEDURE Financeiro_Lancamentos_Get(IN Id CHAR(36))
BEGIN
    SELECT v.* FROM Financeiro_Lancamentos_View v WHERE v.Id = Id;
END //

-- Valor, the net value, is the gross value less retentions and discounts plus fines and interest; it comes back in @Valor.
CREATE PROCEDURE Financeiro_Lancamentos_Add(IN Id CHAR(36), OUT Sequencia BIGINT, IN ContaControleId CHAR(36),
    IN ContaControleDestinoId CHAR(36), IN LancamentoTipoAbreviado CHAR(1), IN Data DATETIME, IN CompetenciaData DATETIME,
    IN Descricao VARCHAR(255), IN DescricaoPadrao TINYINT(1), IN Referencia VARCHAR(50), IN Observacoes TEXT,
    IN DocumentoTipo CHAR(36), IN DocumentoNumero VARCHAR(50), IN ValorBruto DECIMAL(18,2), OUT Valor DECIMAL(18,2),
    IN ValorPrevisto TINYINT(1), IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36), IN ContatoId CHAR(36),
    IN ContratoId CHAR(36), IN MedicaoId CHAR(36), IN Verificado TINYINT(1), IN Confirmado TINYINT(1),
    IN MovimentacaoInterna TINYINT(1), IN ContaCapitalOrigemId CHAR(36), IN ContaCapitalDestinoId CHAR(36),
    IN TransferenciaNumero CHAR(36), IN MotivoExclusao VARCHAR(255), IN MotivoExclusaoPadrao TINYINT(1), IN ConciliacaoTransacaoHash VARCHAR(255))
BEGIN
    INSERT INTO Financeiro_Lancamentos (Id, ContaControleId, ContaControleDestinoId, LancamentoTipo, Data, CompetenciaData,
        Descricao, DescricaoPadrao, Referencia, Observacoes, DocumentoTipo, DocumentoNumero, ValorBruto, Valor,
        ValorPrevisto, PlanoContaId, CentroCustoId, ContatoId, ContratoId, MedicaoId, Verificado, Confirmado,
        MovimentacaoInterna, ContaCapitalOrigemId, ContaCapitalDestinoId, TransferenciaNumero, MotivoExclusao,
        MotivoExclusaoPadrao, ConciliacaoTransacaoHash, EntradaDataHora, UltimaAlteracaoDataHora)
    VALUES (Id, ContaControleId, ContaControleDestinoId, LancamentoTipoAbreviado, Data, CompetenciaData, Descricao,
        DescricaoPadrao, Referencia, Observacoes, DocumentoTipo, DocumentoNumero, ValorBruto, ValorBruto, ValorPrevisto,
        PlanoContaId, CentroCustoId, ContatoId, ContratoId, MedicaoId, Verificado, Confirmado, MovimentacaoInterna,
        ContaCapitalOrigemId, ContaCapitalDestinoId, TransferenciaNumero, MotivoExclusao, MotivoExclusaoPadrao,
        ConciliacaoTransacaoHash, NOW(), NOW());
    SELECT l.Sequencia, l.Valor INTO Sequencia, Valor FROM Financeiro_Lancamentos l WHERE l.Id = Id;
END //

CREATE PROCEDURE Financeiro_Lancamentos_Update(IN Id CHAR(36), OUT Sequencia BIGINT, IN ContaControleId CHAR(36),
    IN ContaControleDestinoId CHAR(36), IN LancamentoTipoAbreviado CHAR(1), IN Data DATETIME, IN CompetenciaData DATETIME,
    IN Descricao VARCHAR(255), IN DescricaoPadrao TINYINT(1), IN Referencia VARCHAR(50), IN Observacoes TEXT,
    IN DocumentoTipo CHAR(36), IN DocumentoNumero VARCHAR(50), IN ValorBruto DECIMAL(18,2), OUT Valor DECIMAL(18,2),
    IN ValorPrevisto TINYINT(1), IN PlanoContaId CHAR(36), IN CentroCustoId CHAR(36), IN ContatoId CHAR(36),
    IN ContratoId CHAR(36), IN MedicaoId CHAR(36), IN Verificado TINYINT(1), IN Confirmado TINYINT(1),
    IN MovimentacaoInterna TINYINT(1), IN ContaCapitalOrigemId CHAR(36), IN ContaCapitalDestinoId CHAR(36),
    IN TransferenciaNumero CHAR(36), IN MotivoExclusao VARCHAR(255), IN MotivoExclusaoPadrao TINYINT(1), IN ConciliacaoTransacaoHash VARCHAR(255))
BEGIN
    UPDATE Financeiro_Lancamentos l SET l.ContaControleId = ContaControleId, l.ContaControleDestinoId = ContaControleDestinoId,
        l.LancamentoTipo = LancamentoTipoAbreviado, l.Data = Data, l.CompetenciaData = CompetenciaData,
        l.Descricao = Descricao, l.DescricaoPadrao = DescricaoPadrao, l.Referencia = Referencia,
        l.Observacoes = Observacoes, l.DocumentoTipo = DocumentoTipo, l.DocumentoNumero = DocumentoNumero,
        l.ValorBruto = ValorBruto, l.Valor = ValorBruto - l.ValorRetencoes - l.ValorDescontos + l.ValorMultaJuros,
        l.ValorPrevisto = ValorPrevisto, l.PlanoContaId = PlanoContaId, l.CentroCustoId = CentroCustoId,
        l.ContatoId = ContatoId, l.ContratoId = ContratoId, l.MedicaoId = MedicaoId, l.Verificado = Verificado,
        l.Confirmado = Confirmado, l.MovimentacaoInterna = MovimentacaoInterna, l.ContaCapitalOrigemId = ContaCapitalOrigemId,
        l.ContaCapitalDestinoId = ContaCapitalDestinoId, l.TransferenciaNumero = TransferenciaNumero,
        l.MotivoExclusao = MotivoExclusao, l.MotivoExclusaoPadrao = MotivoExclusaoPadrao,
        l.ConciliacaoTransacaoHash = ConciliacaoTransacaoHash, l.UltimaAlteracaoDataHora = NOW()
    WHERE l.Id = Id;
    SELECT l.Sequencia, l.Valor INTO Sequencia, Valor FROM Financeiro_Lancamentos l WHERE l.Id = Id;
END //

-- An entry is deleted by marking it: it leaves the balances and lists, and keeps its deletion reason.
CREATE PROCEDURE Financeiro_Lancamentos_Delete(IN Id CHAR(36))
BEGIN
    UPDATE Financeiro_Lancamentos l SET l.Excluido = 1, l.UltimaAlteracaoDataHora = NOW() WHERE l.Id = Id;
END //

-- The plan account, type and destination account of the last entry with the description (leaving one entry out).
CREATE PROCEDURE Financeiro_Lancamentos_GetPlanoContaPorDescricao(IN LancamentoIdDesconsiderado CHAR(36), IN Descricao VARCHAR(255))
BEGIN
    SELECT l.PlanoContaId, l.LancamentoTipo, l.ContaControleDestinoId
    FROM Financeiro_Lancamentos l
    WHERE l.Descricao = Descricao AND l.Id <> LancamentoIdDesconsiderado AND l.Excluido = 0 AND l.PlanoContaId IS NOT NULL
    ORDER BY l.Sequencia DESC LIMIT 1;
END //

CREATE PROCEDURE Financeiro_Transferencias_Get(IN Id CHAR(36))
BEGIN
    SELECT t.Id, t.GrupoGerencialId, t.Nome, t.ContaDe, t.CentroCustoDeId, t.PlanoContaDeId, t.DescricaoDe, t.ContaPara,
           t.CentroCustoParaId, t.PlanoContaParaId, t.DescricaoPara, t.RegistroVersao, t.UnidadeOrganizacionalOrigem,
           t.UnidadeOrganizacionalDestino
    FROM Financeiro_Transferencias t WHERE t.Id = Id;
END //

CREATE PROCEDURE Financeiro_Transferencias_Add(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Nome VARCHAR(50),
    IN ContaDe CHAR(36), IN CentroCustoDeId CHAR(36), IN PlanoContaDeId CHAR(36), IN DescricaoDe VARCHAR(255),
    IN ContaPara CHAR(36), IN CentroCustoParaId CHAR(36), IN PlanoContaParaId CHAR(36), IN DescricaoPara VARCHAR(255),
    IN UnidadeOrganizacionalOrigem CHAR(36), IN UnidadeOrganizacionalDestino CHAR(36), OUT NewRegistroVersao BINARY(8))
BEGIN
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    INSERT INTO Financeiro_Transferencias (Id, GrupoGerencialId, Nome, ContaDe, CentroCustoDeId, PlanoContaDeId, DescricaoDe,
        ContaPara, CentroCustoParaId, PlanoContaParaId, DescricaoPara, UnidadeOrganizacionalOrigem,
        UnidadeOrganizacionalDestino, RegistroVersao)
    VALUES (Id, GrupoGerencialId, Nome, ContaDe, CentroCustoDeId, PlanoContaDeId, DescricaoDe, ContaPara, CentroCustoParaId,
        PlanoContaParaId, DescricaoPara, UnidadeOrganizacionalOrigem, UnidadeOrganizacionalDestino, NewRegistroVersao);
END //

CREATE PROCEDURE Financeiro_Transferencias_Update(IN Id CHAR(36), IN GrupoGerencialId CHAR(36), IN Nome VARCHAR(50),
    IN ContaDe CHAR(36), IN CentroCustoDeId CHAR(36), IN PlanoContaDeId CHAR(36), IN DescricaoDe VARCHAR(255),
    IN ContaPara CHAR(36), IN CentroCustoParaId CHAR(36), IN PlanoContaParaId CHAR(36), IN DescricaoPara VARCHAR(255),
    IN UnidadeOrganizacionalOrigem CHAR(36), IN UnidadeOrganizacionalDestino CHAR(36), IN RegistroVersao BINARY(8),
    OUT NewRegistroVersao BINARY(8))
BEGIN
    IF NOT EXISTS (SELECT 1 FROM Financeiro_Transferencias t WHERE t.Id = Id AND t.RegistroVersao = RegistroVersao) THEN
        SIGNAL SQLSTATE '45000' SET MESSAGE_TEXT = 'A transferência foi alterada ou excluída por outro usuário.';
    END IF;
    SET NewRegistroVersao = UNHEX(LPAD(HEX(UUID_SHORT()), 16, '0'));
    UPDATE Financeiro_Transferencias t
    SET t.GrupoGerencialId = GrupoGerencialId, t.Nome = Nome, t.ContaDe = ContaDe, t.CentroCustoDeId = CentroCustoDeId,
        t.PlanoContaDeId = PlanoContaDeId, t.DescricaoDe = DescricaoDe, t.ContaPara = ContaPara,
        t.CentroCustoParaId = CentroCustoParaId, t.PlanoContaParaId = PlanoContaParaId, t.DescricaoPara = DescricaoPara,
        t.UnidadeOrganizacionalOrigem = UnidadeOrganizacionalOrigem,
        t.UnidadeOrganizacionalDestino = UnidadeOrganizacionalDestino, t.RegistroVersao = NewRegistroVersao
    WHERE t.Id = Id;
END //

CREATE PROCEDURE Financeiro_Transferencias_Delete(IN Id CHAR(36))
BEGIN
    DELETE t FROM Financeiro_Transferencias t WHERE t.Id = Id;
END //

-- The chart-of-accounts report: per plan account (Id, ParentId, Codigo, Nome, ContaTipo, Nivel) one column per month
-- of the period (MM/yyyy) with its credits less its debits, by competence (or, without one, the entry's date) or by date,
-- gross or net, of the accounts of the units whose name contains the filter (empty: all units).
CREATE PROCEDURE Financeiro_Relatorio_PlanoContas(IN DataInicio DATETIME, IN DataTermino DATETIME,
    IN ApuracaoPorCompetencia TINYINT(1), IN UtilizarValorBruto TINYINT(1), IN UnidadeOrganizacionalNome VARCHAR(255))
BEGIN
    DECLARE mes DATE DEFAULT DATE_FORMAT(DataInicio, '%Y-%m-01');
    DECLARE colunas TEXT DEFAULT '';
    DROP TEMPORARY TABLE IF EXISTS Financeiro_Relatorio_PlanoContas_Valores;
    CREATE TEMPORARY TABLE Financeiro_Relatorio_PlanoContas_Valores AS
    SELECT m.PlanoContaId, DATE_FORMAT(m.Apuracao, '%Y-%m') AS Mes, m.Valor
    FROM (SELECT l.PlanoContaId, IF(ApuracaoPorCompetencia, COALESCE(l.CompetenciaData, l.Data), l.Data) AS Apuracao,
                 IF(l.LancamentoTipo = 'C', 1, -1) * IF(UtilizarValorBruto, l.ValorBruto, l.Valor) AS Valor
          FROM Financeiro_Lancamentos l
          JOIN Financeiro_Contas c ON c.Id = l.ContaControleId
          JOIN Principal_UnidadesOrganizacionais u ON u.Id = c.UnidadeOrganizacionalId
          WHERE l.Excluido = 0 AND l.PlanoContaId IS NOT NULL
            AND (COALESCE(UnidadeOrganizacionalNome, '') = '' OR u.NomeRazaoSocial LIKE CONCAT('%', UnidadeOrganizacionalNome, '%')
                 OR u.NomeFantasia LIKE CONCAT('%', UnidadeOrganizacionalNome, '%'))) m
    WHERE m.Apuracao >= DATE(DataInicio) AND m.Apuracao < DATE(DataTermino) + INTERVAL 1 DAY;
    WHILE mes <= DataTermino DO
        SET colunas = CONCAT(colunas, ', CAST(COALESCE(SUM(CASE WHEN v.Mes = ''', DATE_FORMAT(mes, '%Y-%m'),
            ''' THEN v.Valor END), 0) AS DECIMAL(18,2)) AS `', DATE_FORMAT(mes, '%m/%Y'), '`');
        SET mes = mes + INTERVAL 1 MONTH;
    END WHILE;
    SET @Financeiro_Relatorio_PlanoContas = CONCAT('SELECT p.Id, p.ParentId, p.Codigo, p.Nome, p.ContaTipo, p.Nivel', colunas,
        ' FROM Financeiro_PlanoContas p LEFT JOIN Financeiro_Relatorio_PlanoContas_Valores v ON v.PlanoContaId = p.Id',
        ' GROUP BY p.Id, p.ParentId, p.Codigo, p.Nome, p.ContaTipo, p.Nivel ORDER BY p.Codigo');
    PREPARE relatorio FROM @Financeiro_Relatorio_PlanoContas;
    EXECUTE relatorio;
    DEALLOCATE PREPARE relatorio;
    DROP TEMPORARY TABLE Financeiro_Relatorio_PlanoContas_Valores;
END //

DELIMITER ;
