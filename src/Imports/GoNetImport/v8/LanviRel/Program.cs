/*
 * Entry point that creates LanviRelApp and runs its Execute.
 */
using GoNetConsole;

using LanviRel;

class Program {
  static void Main(string[] args) {
    new LanviRelApp().Execute();
  }
}
