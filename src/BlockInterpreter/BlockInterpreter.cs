/*
 * Runs block programs (named block lists with an entry named "main") by stepping through them on a
 * stack of procedures. Interpreter turns the [Command]-tagged methods of a game object into
 * proxies keyed by name. Each step runs one command, evaluates a condition to push a branch, or
 * pushes a called procedure with a repeat count. Finished procedures are popped lazily whenever
 * the next block is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine;

namespace BlockInterpreter
{
    /// <summary>
    /// Marks a game-object method as a command; Name is the key that a block's Cmd must match to
    /// reach it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class CommandAttribute : Attribute
    {
        public string Name;

        public CommandAttribute(string name)
        {
            this.Name = name;
        }
    }

    class Block
    {
        public string Cmd;
        public int Id;
        public object[] Args;

        public Block(string cmd, int id, params object[] args)
        {
            this.Cmd = cmd;
            this.Id = id;
            this.Args = args;
        }
    }

    class MethodProxy
    {
        MethodInfo mi;
        object obj;
        readonly int pLength;

        public MethodProxy(MethodInfo methodInfo, object obj)
        {
            this.mi = methodInfo;
            this.obj = obj;
            this.pLength = mi.GetParameters().Length;
        }

        public object Invoke(params object[] args)
        {
            // Builds exactly one argument per parameter: missing trailing arguments become
            // Type.Missing and extras are dropped, e.g. a three-parameter method given {5}
            // receives {5, Missing, Missing}, and null args gives all Missing.
            var ps = args != null ? Enumerable.Range(0, pLength).Select(i => i < args.Length ? args[i] : System.Type.Missing)
                .ToArray() :
                Enumerable.Repeat(System.Type.Missing, pLength)
                .ToArray();
            
            return mi.Invoke(obj, ps);
        }
    }

    class BlockProgram : IEnumerable<Block[]>
    {
        Dictionary<string, Block[]> programs = new Dictionary<string, Block[]>();
        public BlockProgram()
        { }
        public BlockProgram(Dictionary<string, Block[]> programs)
        {
            this.programs = programs;
        }

        public void Add(string name, params Block[] blocks)
        {
            // Dictionary.Add throws on a name already present; the indexer setter replaces
            // instead.
            programs.Add(name, blocks);
        }
        public void Add(string name, List<Block> blocks)
        {
            programs.Add(name, blocks.ToArray());
        }

        public IEnumerator<Block[]> GetEnumerator()
        {
            foreach (var program in programs)
            {
                yield return program.Value;
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public bool Contains(string name)
        {
            return programs.ContainsKey(name);
        }

        public Block[] this[string name]
        {
            get
            {
                if (programs.ContainsKey(name))
                {
                    return programs[name];
                }
                else
                {
                    throw new Exception("no procedure " + name);
                }
            }
            set
            {
                programs[name] = value;
            }
        }
    }

    class Procedure
    {
        int leftTimes;
        int nextBlockIndex;
        Block[] blocks;
        Dictionary<string, MethodProxy> methods;

        public Procedure(Block[] blocks, Dictionary<string, MethodProxy> methods, int loopTimes = 1)
        {
            this.blocks = blocks;
            this.methods = methods;
            // An empty block list starts with no repetitions left, so it counts as terminated at
            // once and is popped without running.
            this.leftTimes = blocks.Length > 0 ? loopTimes : 0;
        }

        public bool IsTerminated { get { return leftTimes == 0; } }

        public Block NextBlock { get { return nextBlockIndex < blocks.Length ? blocks[nextBlockIndex] : null; } }

        public bool MoveNext()
        {
            // At the end of the list one repetition is used up. Example: two blocks and loopTimes
            // 2 visit indexes 0,1,0,1; the last call returns false with the index left at 2, so
            // NextBlock becomes null.
            if (++nextBlockIndex == blocks.Length)
            {
                if (--leftTimes == 0)
                {
                    return false;
                }
                nextBlockIndex = 0;
            }

            return true;
        }

        public async Task<bool> Run()
        {
            if (IsTerminated)
            {
                return false;
            }

            var block = blocks[nextBlockIndex];
            if (!methods.ContainsKey(block.Cmd))
            {
                throw new Exception("no command " + block.Cmd);
            }
            var method = methods[block.Cmd];
            // Commands reached here must return a Task, since the result is cast and awaited
            // before the position advances.
            await (Task)method.Invoke(block.Args);
            return MoveNext();
        }

        public bool IsSameAs(Block[] blocks)
        {
            // Reference comparison against the array the program's indexer hands out, so a
            // procedure invoking itself is recognised.
            return this.blocks == blocks;
        }
    }

    class Interpreter
    {
        BlockProgram program;
        Stack<Procedure> callStack = new Stack<Procedure>();
        Dictionary<string, MethodProxy> methods = new Dictionary<string, MethodProxy>();

        public Interpreter(BlockProgram program, object objGame)
        {
            this.program = program;
            InitMethods(objGame);
            // The program must contain "main", or the indexer throws during construction.
            callStack.Push(NewProcedure("main"));
        }

        Procedure NewProcedure(string procedureName, int loopTimes = 1)
        {
            return new Procedure(program[procedureName], methods, loopTimes);
        }

        void InitMethods(object objGame)
        {
            var type = objGame.GetType();
            // GetMethods without flags returns only public methods, so non-public methods tagged
            // as commands are not registered.
            var allMethods = type.GetMethods();

            foreach (var method in allMethods)
            {
                var attrs = method.GetCustomAttributes(true);
                foreach (var attr in attrs)
                {
                    if (attr is CommandAttribute)
                    {
                        // A second method with the same command name makes Add throw; break keeps
                        // one entry per method even if it carries several attributes.
                        methods.Add(((CommandAttribute)attr).Name, new MethodProxy(method, objGame));
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reading NextBlock pops finished procedures, so checking IsTerminated also cleans the
        /// stack.
        /// </summary>
        public bool IsTerminated { get { return NextBlock == null; } }

        public Block NextBlock
        {
            get
            {
                // 清理所有执行完的程序栈
                while (callStack.Count != 0 && callStack.Peek().IsTerminated)
                {
                    callStack.Pop();
                }

                return callStack.Count == 0 ? null : callStack.Peek().NextBlock;
            }
        }

        public async Task<bool> RunStep()
        {
            var block = NextBlock;
            if (block == null)
            {
                return false;
            }

            var proc = callStack.Peek();
            
            if (block.Cmd == "iftrue" || block.Cmd == "iffalse" || block.Cmd == "ifelse")
            {
                // Layout: iftrue/iffalse are [branch, condition, condition args...], ifelse is
                // [true branch, false branch, condition, condition args...]. correct is the result
                // that does not enter branch1: iftrue enters on true, iffalse on false, ifelse
                // enters branch1 on true and branch2 otherwise.
                bool correct = block.Cmd == "iffalse";
                bool pairIf = block.Cmd == "ifelse";
                string branch1 = (string)block.Args[0];
                string branch2 = pairIf ? (string)block.Args[1] : null;
                string condition = (string)block.Args[pairIf ? 2 : 1];
                var args = block.Args.Skip(pairIf ? 3 : 2).ToArray();
                if (!methods.ContainsKey(condition))
                {
                    throw new Exception("no conditional funcion " + block.Cmd);
                }
                // Condition commands are invoked synchronously and must return a bool, unlike
                // ordinary commands.
                if (correct != (bool)methods[condition].Invoke(args))
                {
                    InvokeProcedure(branch1);
                }
                else if (pairIf)
                {
                    InvokeProcedure(branch2);
                }
                else
                {
                    // Condition not met and no else branch: skip past the if block.
                    callStack.Peek().MoveNext();
                }
            }
            else if(program.Contains(block.Cmd))
            {
                // A block whose Cmd names a procedure calls it; its first argument, if present, is
                // the repeat count, otherwise it runs once.
                InvokeProcedure(block.Cmd, block.Args == null || block.Args.Length == 0 ? 1 : (int)block.Args[0]);
            }
            else
            {
                // Ordinary command; Run throws if the name is not registered.
                await proc.Run();
            }
               
            // 当解析完一个命令后，若为空，也算此进程已终止
            return NextBlock != null;
        }

        void InvokeProcedure(string procName, int times = 1)
        {
            if (!program.Contains(procName))
            {
                throw new Exception("no procedure " + procName);
            }

            var proc = callStack.Peek();
            var nextProc = program[procName];

            if (proc.IsSameAs(nextProc))
            {
                throw new Exception("cannot call itself");
            }

            // The caller moves past the call block before the callee is pushed, so once the callee
            // is popped the caller resumes at the following block.
            callStack.Peek().MoveNext();

            callStack.Push(NewProcedure(procName, times));
        }

        public async Task<int> Run(int step = int.MaxValue)
        {
            if (IsTerminated)
            {
                return 0;
            }
            int cnt = 0;
            // step is decremented before each step, and the step that ends the program returns
            // false and is not counted, e.g. a two-command main gives 1.
            while (step-- > 0 && await RunStep())
            {
                cnt++;
            }

            return cnt;
        }
    }
}
