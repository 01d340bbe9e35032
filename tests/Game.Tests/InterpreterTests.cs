/*
 * Checks the block interpreter against LogGame, whose commands only append their name and argument
 * to a list. Run builds a BlockProgram from named procedures, runs it to the end and returns the
 * log, so each test compares the exact sequence of calls. Each Block takes a name, then a number
 * that the logs show is not passed to the command, then its arguments.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BlockInterpreter;
using Xunit;

/// <summary>The interpreter's rules, on a game whose commands only log their calls.</summary>
public class InterpreterTests
{
    public class LogGame
    {
        public List<string> Log = new List<string>();
        public bool OnRed;

        /// <summary>
        /// A Block's name must match the Command name; a block without arguments is expected to get
        /// the parameter's default, so "move" logs move0.
        /// </summary>
        [Command("move")]
        public Task Move(int characterId = 0)
        {
            Log.Add("move" + characterId);
            return Task.CompletedTask;
        }

        [Command("jump")]
        public Task Jump(int height = 7)
        {
            Log.Add("jump" + height);
            return Task.CompletedTask;
        }

        /// <summary>
        /// A bool-returning command serves as the condition that the if blocks name as their last
        /// argument.
        /// </summary>
        [Command("if_red")]
        public bool IsOnRed()
        {
            return OnRed;
        }
    }

    static List<string> Run(LogGame game, params (string name, Block[] blocks)[] procs)
    {
        BlockProgram program = new BlockProgram();
        foreach (var proc in procs)
        {
            program.Add(proc.name, proc.blocks);
        }
        // GetAwaiter().GetResult() rethrows the interpreter's own exception rather than wrapping
        // it in an AggregateException, so the tests can compare its Message.
        new Interpreter(program, game).Run().GetAwaiter().GetResult();
        return game.Log;
    }

    [Fact]
    public void CallsRepeatAndReturnWithDefaults()
    {
        // A call with a count runs that many times and returns to its caller; an empty procedure
        // ends at once; missing arguments take their defaults.
        List<string> log = Run(new LogGame(),
            ("main", new[] { new Block("move", 1), new Block("loop", 2, 3), new Block("empty", 3), new Block("jump", 4) }),
            ("loop", new[] { new Block("move", 5, 1), new Block("jump", 6, 2) }),
            ("empty", new Block[0]));
        // Trace: move without an argument logs move0; loop with count 3 logs move1 and jump2 three
        // times; empty adds nothing; jump falls back to height 7.
        Assert.Equal(new[] { "move0", "move1", "jump2", "move1", "jump2", "move1", "jump2", "jump7" }, log);

        Interpreter idle = new Interpreter(new BlockProgram { { "main", new Block[0] } }, new LogGame());
        // A main without blocks counts as finished before Run starts, and Run completes with 0.
        Assert.True(idle.IsTerminated);
        Assert.Equal(0, idle.Run().Result);
    }

    [Fact]
    public void BranchesOnTheCondition()
    {
        (string, Block[])[] program =
        {
            ("main", new[] { new Block("iftrue", 1, "yes", "if_red"), new Block("iffalse", 2, "no", "if_red"),
                             new Block("ifelse", 3, "yes", "no", "if_red"), new Block("move", 4) }),
            ("yes", new[] { new Block("jump", 5, 1) }),
            ("no", new[] { new Block("move", 6, 2) }),
        };
        // With OnRed true, iftrue enters yes (jump1), iffalse skips and ifelse takes yes (jump1);
        // with false, the mirror path calls no twice (move2). The closing move logs move0 in both
        // runs.
        Assert.Equal(new[] { "jump1", "jump1", "move0" }, Run(new LogGame { OnRed = true }, program));
        Assert.Equal(new[] { "move2", "move2", "move0" }, Run(new LogGame { OnRed = false }, program));
    }

    [Fact]
    public void RefusesWhatItCannotRun()
    {
        Exception self = Assert.ThrowsAny<Exception>(() => Run(new LogGame(), ("main", new[] { new Block("main", 1) })));
        Assert.Equal("cannot call itself", self.Message);
        Exception proc = Assert.ThrowsAny<Exception>(() => Run(new LogGame { OnRed = true }, ("main", new[] { new Block("iftrue", 1, "nowhere", "if_red") })));
        Assert.Equal("no procedure nowhere", proc.Message);
        LogGame game = new LogGame();
        Exception cmd = Assert.ThrowsAny<Exception>(() => Run(game, ("main", new[] { new Block("move", 1), new Block("fly", 2) })));
        Assert.Equal("no command fly", cmd.Message);
        // The unknown command fails only when it is reached: the move before it has already
        // logged.
        Assert.Equal(new[] { "move0" }, game.Log);
        // A program without a "main" procedure is refused by the constructor.
        Assert.ThrowsAny<Exception>(() => new Interpreter(new BlockProgram { { "loop", new Block[0] } }, new LogGame()));
    }
}
